using Cymevio.Database.Main.Controls;

namespace Cymevio.Database.Logic.Win.Trigger
{
    // Triggers of one table (hint: table name).
    public class TriggerManagerControl : CommonObjectManager { }
}
