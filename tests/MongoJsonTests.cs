/*
 * Drives the JSON query editor and the JSON query builder of a MainFrame connected to a
 * MongoServer.Server, and checks their output against the server's own answer to the same command.
 * Each test gets a new server and frame from the constructor, and Dispose disconnects and disposes
 * the frame before it stops the server. Docs sends a find straight to the server, so the expected
 * values come from the server itself, and literal lists serve as a second check.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Database.Main;
using Cymevio.Database.Query.Editor;
using Cymevio.Database.Shared.QueryBuilder;
using Cymevio.Database.Shared.Win.DataView;
using DevComponents.DotNetBar;
using MongoDB.Bson;
using Xunit;

namespace DatabaseManager.Tests
{
    // MongoDB › JSON editor and JSON builder against the stand-in; "shop.people" holds p1..p10 (n = i, addr.city = "c" + i % 3).
    public class MongoJsonTests : IDisposable
    {
        readonly MongoServer.Server server = new MongoServer.Server(0);
        readonly MainFrame frame;

        public MongoJsonTests()
        {
            // For example, i = 7 gives { name: 'p7', n: 7, addr: { city: 'c1' } }, because 7 % 3
            // is 1.
            frame = TestUtil.StartMongo(server, "shop", "{ insert: 'people', documents: ["
                + string.Join(",", Enumerable.Range(1, 10).Select(i => "{ name: 'p" + i + "', n: " + i + ", addr: { city: 'c" + i % 3 + "' } }")) + "] }");
        }

        public void Dispose()
        {
            frame.Disconnect();
            frame.Dispose();
            server.Stop();
        }

        /// <summary>
        /// Runs the command on "shop" directly on the server, bypassing the program, and returns
        /// cursor.firstBatch.
        /// </summary>
        BsonArray Docs(string find) => server.Execute("shop", BsonDocument.Parse(find))["cursor"]["firstBatch"].AsBsonArray;

        JsonQueryControl OpenEditor()
        {
            QueryEditorTestUtil.Call(frame, "btnJsonQuery_Click");
            var json = QueryEditorTestUtil.Last<JsonQueryControl>(frame);
            // Single fails unless exactly one workbench tab holds the new control, and that tab
            // must be named "JSON".
            Assert.Equal("JSON", QueryEditorTestUtil.Workbench(frame).Items.OfType<DockContainerItem>().Single(i => i.Control == json).Name);
            return json;
        }

        [Fact]
        public void JsonEditorRunsAFindAsATreeAndACommandIntoMessagesAndSavesToTheProject()
        {
            var json = OpenEditor();
            var editor = QueryEditorTestUtil.Editor(json);
            // n >= 3 keeps p3..p10 and the sort puts p10 first; skip 1 drops p10 and limit 3
            // leaves p9, p8, p7. The projection keeps only name, so each document node has exactly
            // one child.
            string find = "{ find: 'people', filter: { n: { $gte: 3 } }, projection: { name: 1, _id: 0 }, sort: { n: -1 }, skip: 1, limit: 3 }";
            editor.Text = find;
            json.RunEditor();
            Assert.Equal(new[] { "Result (3)", "Messages" }, QueryEditorTestUtil.Pages(json));
            var tree = TestUtil.Find<TreeDataView>(json).Single().Tree;
            Assert.Equal(Docs(find).Select(d => "name: " + d["name"]), tree.Nodes.Cast<TreeNode>().Select(n => n.Nodes.Cast<TreeNode>().Single().Text));
            Assert.Equal(new[] { "name: p9", "name: p8", "name: p7" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Nodes[0].Text));
            Assert.Contains("3 document(s)", QueryEditorTestUtil.Message(json));
            Assert.Contains("ok: 1", QueryEditorTestUtil.Message(json));

            // The c1 documents are n = 1, 4, 7 and 10, so the server answers n: 4. A reply without
            // a cursor leaves only the Messages page, which lists the reply fields one per line.
            string count = "{ count: 'people', query: { 'addr.city': 'c1' } }";
            editor.Text = count;
            json.RunEditor();
            Assert.Equal(new[] { "Messages" }, QueryEditorTestUtil.Pages(json));
            Assert.StartsWith("n: " + server.Execute("shop", BsonDocument.Parse(count))["n"] + Environment.NewLine + "ok: 1", QueryEditorTestUtil.Message(json));

            // The file is stored with the editor text at save time, which is the count command,
            // not the earlier find.
            TableTestUtil.Modal(json.SaveEditor, f => { TestUtil.Find<TextBox>(f).First().Text = "q.json"; TableTestUtil.Press(f, "OK"); });
            Assert.Equal("../Scripts/q.json", json.CurrentFile);
            Assert.Equal(count, new StreamReader(frame.LoadFileFromProject("Scripts", "q.json")).ReadToEnd());
        }

        [Fact]
        public void MalformedOrRefusedCommandsShowTheirErrorAndKeepTheTextAndDisconnectReachesTheTab()
        {
            var json = OpenEditor();
            var editor = QueryEditorTestUtil.Editor(json);
            // The value after n: is missing, so parsing fails before anything is sent, and the
            // text is kept so it can be corrected.
            editor.Text = "{ find: 'people', filter: { n: } }";
            json.RunEditor();
            Assert.Equal(new[] { "Messages" }, QueryEditorTestUtil.Pages(json));
            Assert.Contains("JSON reader", QueryEditorTestUtil.Message(json));
            Assert.Equal("{ find: 'people', filter: { n: } }", editor.Text);

            editor.Text = "{ nosuch: 1 }";
            json.RunEditor();
            Assert.Contains("no such command: 'nosuch'", QueryEditorTestUtil.Message(json));

            // Disconnecting the frame clears the provider of a tab that is already open.
            frame.Disconnect();
            Assert.Null(json.provider);
        }

        [Fact]
        public void JsonBuilderBuildsAFindWithTypedValuesRunsItAndSendsItToTheEditor()
        {
            QueryEditorTestUtil.Call(frame, "biJsonQueryBuilder_Click");
            var qb = QueryEditorTestUtil.Last<QueryBuilderControl>(frame);
            var tables = QueryEditorTestUtil.Get<ComboBox>(qb, "tables");
            tables.SelectedItem = tables.Items.Cast<object>().Single(t => t.ToString() == "people");
            var columns = QueryEditorTestUtil.Get<CheckedListBox>(qb, "columns");
            Assert.Contains("addr.city", columns.Items.Cast<string>());
            columns.SetItemChecked(columns.Items.IndexOf("name"), true);
            var conditions = QueryEditorTestUtil.Get<DataGridView>(qb, "conditions");
            // The text "3" must become the number 3, because the expected filter would not equal
            // one that holds the string '3'.
            conditions.Rows.Add("n", ">=", "3");
            conditions.Rows.Add("addr.city", "=", "c1");
            QueryEditorTestUtil.Get<ComboBox>(qb, "order").SelectedItem = "n";
            QueryEditorTestUtil.Get<CheckBox>(qb, "descending").Checked = true;
            QueryEditorTestUtil.Get<NumericUpDown>(qb, "limit").Text = "2";
            // Both sides are parsed, so spacing and quoting don't matter, but BsonDocument
            // equality still checks element order and value types.
            string text = qb.BuildJson();
            Assert.Equal(BsonDocument.Parse("{ find: 'people', filter: { n: { $gte: 3 }, 'addr.city': 'c1' }, projection: { name: 1 }, sort: { n: -1 }, limit: 2 }"), BsonDocument.Parse(text));
            Assert.Equal(text, QueryEditorTestUtil.Get<TextBox>(qb, "sqlText").Text);

            QueryEditorTestUtil.NoDialog(qb.RunQuery);
            var rows = ((System.Data.DataTable)QueryEditorTestUtil.Get<DataGridView>(qb, "grid").DataSource).Rows;
            Assert.Equal(Docs(text).Select(d => (object)d["name"].AsString), rows.Cast<System.Data.DataRow>().Select(r => r["name"]));
            // n >= 3 with city c1 leaves p4, p7 and p10; sorted by n descending and limited to 2,
            // that gives p10, then p7.
            Assert.Equal(new object[] { "p10", "p7" }, rows.Cast<System.Data.DataRow>().Select(r => r["name"]));

            QueryEditorTestUtil.Call(TestUtil.Find<Button>(qb).Single(b => b.Text == "To JSON editor"), "OnClick", EventArgs.Empty);
            Assert.Equal(text, QueryEditorTestUtil.Editor(QueryEditorTestUtil.Last<JsonQueryControl>(frame)).Text);
        }
    }
}
