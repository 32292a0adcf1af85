using Cymevio.Database.Main.Controls;

namespace Cymevio.Database.Logic.Win.Relation
{
    // Foreign-key relations of one table (hint: the DbTable, may be null).
    public class RelationManagerControl : CommonObjectManager { }
}
