/*
 * Runs LINQ to MongoDB scripts in the query editor against database my_db, which holds six people
 * documents, one of them without n. The first test compares the editor's result grid with the same
 * filter and sort sent to the server as a find command. It then stores the script in the project's
 * Scripts node, reopens it, and saves it to disk. The second test loads a script that does not
 * compile and checks the error message. Each test gets a fresh server and frame, and Dispose
 * disconnects the frame before stopping the server.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Cymevio.Database.Main;
using Cymevio.Database.Query.Editor;
using MongoDB.Bson;
using Xunit;

namespace DatabaseManager.Tests
{
    // LINQ to MongoDB scripts against the MongoDB stand-in's database "my_db" (people: 6 documents, one without n).
    public class LinqToMongoTests : IDisposable
    {
        readonly MongoServer.Server server = new MongoServer.Server(0);
        readonly MainFrame frame;

        public LinqToMongoTests()
        {
            frame = TestUtil.StartMongo(server, "my_db", "{ insert: 'people', documents: [ { name: 'eve', n: 31 }, { name: 'bob', n: 20 }, { name: 'ann', n: 42.5 },"
                + " { name: 'dan', n: 7 }, { name: 'cid', n: 25, city: 'x' }, { name: 'fay' } ] }");
        }

        public void Dispose()
        {
            frame.Disconnect();
            frame.Dispose();
            server.Stop();
        }

        [Fact]
        public void HomeLinqOpensTheMongoEditorWhoseQueryRunsThroughTheDriverOnTheServer()
        {
            QueryEditorTestUtil.Call(frame, "btnLinqQuery_Click");
            var linq = QueryEditorTestUtil.Last<LinqToMongoDBControl>(frame);
            QueryEditorTestUtil.Editor(linq).Text = "from p in people\nwhere p[\"n\"] > 20\norderby p[\"name\"] descending\nselect new { Name = p[\"name\"], N = p[\"n\"] }";
            linq.RunEditor();

            // n > 20 keeps eve 31, ann 42.5 and cid 25. Bob's 20 is not greater and fay has no n,
            // and sorting by name descending gives eve, cid, ann.
            var expected = server.Execute("my_db", BsonDocument.Parse("{ find: 'people', filter: { n: { $gt: 20 } }, sort: { name: -1 } }"))["cursor"]["firstBatch"].AsBsonArray;
            Assert.Equal(3, expected.Count);
            Assert.Equal(new[] { "Result (3)", "Messages" }, QueryEditorTestUtil.Pages(linq));
            var rows = QueryEditorTestUtil.Grid(linq).Rows.Cast<DataRow>().ToList();
            Assert.Equal(expected.Select(d => (object)d["name"].AsString), rows.Select(r => r["Name"]));
            // The n values mix integers and 42.5, so both sides are compared as doubles.
            Assert.Equal(expected.Select(d => d["n"].ToDouble()), rows.Select(r => Convert.ToDouble(r["N"])));

            // Stored into the project's Scripts, it is listed there (the database's name holds a '_') and opens in the same editor.
            TableTestUtil.Modal(linq.SaveEditor, f => TableTestUtil.Press(f, "OK"));
            Assert.EndsWith(".lmoncs", linq.CurrentFile);
            var tree = TestUtil.Find<DevComponents.AdvTree.AdvTree>(frame.serverControl).First();
            // Walks from the first server node down to my_db's Scripts folder. The names are
            // matched exactly, so the underscore in my_db must survive listing.
            var scripts = tree.Nodes[0].Nodes[0].Nodes.Cast<DevComponents.AdvTree.Node>().Single(n => n.Text == "my_db").Nodes.Cast<DevComponents.AdvTree.Node>().Single(n => n.Text == "Scripts");
            QueryEditorTestUtil.Call(frame.serverControl, "RetrieveDBObjectItems", scripts, true);
            // Loading the folder's items and double-clicking its single script must open a second
            // editor with the same text.
            QueryEditorTestUtil.Call(frame.serverControl, "mainTreeView_NodeDoubleClick", tree, new DevComponents.AdvTree.TreeNodeMouseEventArgs(scripts.Nodes.Single()));
            Assert.Equal(QueryEditorTestUtil.Editor(linq).Text, QueryEditorTestUtil.Editor(QueryEditorTestUtil.Last<LinqToMongoDBControl>(frame)).Text);
            Assert.Equal(2, TestUtil.Find<LinqToMongoDBControl>(frame).Count());

            // Saved to disk, the file dialog proposes the editor's own extension, the one that the editors open.
            TestUtil.Modal(() => QueryEditorTestUtil.Call(linq, "Save", true), f => {
                TableTestUtil.Press(f, "Browse...");
                TableTestUtil.Press(f, "OK");
            }, f => {
                var name = TestUtil.Find<System.Windows.Forms.ComboBox>(f).Single(c => c.Text.StartsWith("LINQtoMongoDB"));
                name.Text = Path.Combine(Path.GetTempPath(), name.Text);
                TableTestUtil.Press(f, "Save");
            });
            // The proposed name ends in .csLMonscript, unlike the .lmoncs used inside the project.
            Assert.Matches("^LINQtoMongoDB\\d+\\.csLMonscript$", Path.GetFileName(linq.CurrentFile));
            Assert.Equal(QueryEditorTestUtil.Editor(linq).Text, File.ReadAllText(linq.CurrentFile));
            File.Delete(linq.CurrentFile);
        }

        [Fact]
        public void AScriptFileThatDoesNotCompileReportsItsErrorWithTheLine()
        {
            string file = Path.Combine(Path.GetTempPath(), "lm-" + Guid.NewGuid().ToString("N") + ".csLMonscript");
            File.WriteAllText(file, "from p in people\nwhere p[\"n\"] > 20\nselect p.Missing");
            QueryEditorTestUtil.Call(frame, "AddQueryEditor", file);
            var linq = QueryEditorTestUtil.Last<LinqToMongoDBControl>(frame);
            linq.RunEditor();
            // A script that fails to compile produces only the Messages page and no Result page.
            Assert.Equal(new[] { "Messages" }, QueryEditorTestUtil.Pages(linq));
            Assert.Matches("^Line 3, column \\d+: .*Missing", QueryEditorTestUtil.Message(linq));
        }
    }
}
