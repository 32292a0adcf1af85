/*
 * Builds a mapReduce command from the collection box, the map and reduce script boxes and an
 * optional query, runs it through the base control's Command, and shows the resulting documents.
 * The default scripts count documents per _id: map emits 1 under each _id and reduce sums the
 * ones.
 */
using System.Linq;
using System.Windows.Forms;
using MongoDB.Bson;
using Cymevio.Database.Shared.Win.Search.Mongo;

namespace Cymevio.Database.Shared.Win.MapReduce
{
    // MongoDB map-reduce: map and reduce functions (JavaScript) over a collection, an optional query; the results
    // come back inline, or go to the output collection, whose documents then show. The reply's counts show beside Run.
    public class MapReduceControl : BaseMongoControl
    {
        private readonly TextBox queryBox = new TextBox { Width = 200 }, outBox = new TextBox { Width = 120 };
        private readonly TextBox mapBox, reduceBox;

        public MapReduceControl()
        {
            var split = new SplitContainer { Dock = DockStyle.Top, Height = 160 };
            mapBox = Script(split.Panel1, "Map", "function () {\r\n    emit(this._id, 1);\r\n}");
            reduceBox = Script(split.Panel2, "Reduce", "function (key, values) {\r\n    return Array.sum(values);\r\n}");
            Controls.Add(split);
            AddInput("Query", queryBox);
            AddInput("Output collection (blank: inline)", outBox);
            AddRun(Run);
            // Moves the bar to the back of the z-order, which WinForms docks first, so it stays
            // above the script panes.
            bar.SendToBack();
        }

        private static TextBox Script(Control panel, string title, string text)
        {
            var box = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, AcceptsTab = true, Dock = DockStyle.Fill, Text = text };
            var group = new GroupBox { Text = title, Dock = DockStyle.Fill };
            group.Controls.Add(box);
            panel.Controls.Add(group);
            return box;
        }

        private string Run()
        {
            string output = outBox.Text.Trim();
            // The scripts are sent as JavaScript values, not plain strings.
            var cmd = new BsonDocument { { "mapReduce", collectionBox.Text }, { "map", new BsonJavaScript(mapBox.Text) }, { "reduce", new BsonJavaScript(reduceBox.Text) } };
            var q = Json("query", queryBox);
            // A query is added only when Json returns a document.
            if (q != null) cmd["query"] = q;
            // Example: a blank box sends out: {inline: 1}, while "totals" sends out: "totals".
            cmd["out"] = output.Length == 0 ? new BsonDocument("inline", 1) : (BsonValue)output;
            var reply = Command(cmd);
            // With a named output the documents are read back by a find on that collection, taking
            // only its first batch.
            var docs = Show(output.Length == 0 ? reply["results"] : Command(new BsonDocument("find", output))["cursor"]["firstBatch"]);
            // Returns the document count followed by every other reply field except results and
            // ok, each as "name: value".
            return string.Join(", ", new[] { docs.Count + " document(s)" }.Concat(reply.Where(e => e.Name != "results" && e.Name != "ok").Select(e => e.Name + ": " + e.Value)));
        }
    }
}
