using Cymevio.Database.Main.Controls;

namespace Cymevio.Database.Logic.Win.Index
{
    // Indexes of one table (hint: table name).
    public class IndexManagerControl : CommonObjectManager { }

    // Indexes of one MongoDB collection (hint: collection name).
    public class MongoIndexManagerControl : CommonObjectManager { }
}
