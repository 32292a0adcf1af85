using Cymevio.Database.Shared.Win.Search;

namespace Cymevio.Database.Shared.Win.Search.Mongo
{
    // Form-based MongoDB find.
    public class MongoQueryControl : BaseSearchControl { }
}
