/*
 * Lists triggers under name, table, event and timing columns, and wires new, definition and drop
 * actions to the query editor and the base manager's drop.
 */
using System.Text.RegularExpressions;
using Cymevio.Database.Main.Controls;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Logic.Win.Trigger
{
    // Triggers of one table (hint: table name), or of the database.
    public class TriggerManagerControl : TableObjectManager
    {
        // Timing and event where the catalog gives only the CREATE TRIGGER text.
        private static readonly Regex Clause = new Regex(@"\b(BEFORE|AFTER|INSTEAD\s+OF)\s+(.+?)\s+ON\s", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public TriggerManagerControl() : base(DbObjectType.Trigger, "Name", "Table", "Event", "Timing")
        {
            AddAction("New trigger", () => mainService.AddSqlQueryEditor(provider.GetTemplate(DbObjectType.Trigger, FirstTable)));
            AddAction("Definition", o => mainService.AddSqlQueryEditor(provider.GetDefinition(o)));
            AddAction("Drop", o => DropObject(o, false));
        }

        protected override string[] Cells(DbObject o)
        {
            var m = Clause.Match(Prop(o, "definition"));
            string timing = Prop(o, "timing"), ev = Prop(o, "event");
            // Catalog values win; when they are empty the regex fills them in. For "CREATE TRIGGER
            // t AFTER INSERT ON x", group 1 is AFTER and group 2 is INSERT, and a failed match
            // gives empty strings.
            return new[] { o.Name, Prop(o, "tbl_name"), ev.Length > 0 ? ev : m.Groups[2].Value, timing.Length > 0 ? timing : m.Groups[1].Value };
        }
    }
}
