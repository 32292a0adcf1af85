/*
 * Checks the Mongo query tab and the Map reduce tab against a MongoServer.Server seeded with
 * twelve people, and each test has its own server and frame. Tabs are opened by invoking
 * MainFrame's ribbon handlers through reflection. Their boxes are filled by field name, and Run is
 * pressed through the button's protected OnClick; after that, the last Label holds the status
 * text. Expected values come from equivalent commands sent straight to the server through Cmd.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cymevio.Database.Main;
using Cymevio.Database.Shared.Win.MapReduce;
using Cymevio.Database.Shared.Win.Search.Mongo;
using MongoDB.Bson;
using Xunit;

namespace DatabaseManager.Tests
{
    // MongoDB › Mongo query and Map reduce against the stand-in: database "shop", people p1..p12 in cities c0..c2.
    public class MongoQueryTests : IDisposable
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        readonly MongoServer.Server server = new MongoServer.Server(0);
        readonly MainFrame frame;

        public MongoQueryTests()
        {
            // By i % 3, c0 holds n = 3, 6, 9, 12, c1 holds n = 1, 4, 7, 10 and c2 holds n = 2, 5,
            // 8, 11.
            frame = TestUtil.StartMongo(server, "shop", "{ insert: 'people', documents: [" +
                string.Join(",", Enumerable.Range(1, 12).Select(i => "{ name: 'p" + i + "', n: " + i + ", city: 'c" + i % 3 + "' }")) + "] }");
        }

        public void Dispose()
        {
            frame.Disconnect();
            frame.Dispose();
            server.Stop();
        }

        BsonDocument Cmd(string json) => server.Execute("shop", BsonDocument.Parse(json));

        // Opens the tab from its ribbon handler and returns it.
        T Open<T>(string handler) where T : Control
        {
            typeof(MainFrame).GetMethod(handler, Any).Invoke(frame, new object[] { null, EventArgs.Empty });
            // Relies on the opened tab being the last control of type T that TestUtil.Find
            // returns.
            return TestUtil.Find<T>(frame).Last();
        }

        static void Set(Control c, string field, string value)
        {
            // Looks on the control's own type first and then one level up, so box fields declared
            // on the direct base class are found too; a field found on neither type leaves f null.
            var f = c.GetType().GetField(field, Any) ?? c.GetType().BaseType.GetField(field, Any);
            ((Control)f.GetValue(c)).Text = value;
        }

        // Presses Run and returns the message beside it.
        static string Run(BaseMongoControl c)
        {
            typeof(Button).GetMethod("OnClick", Any).Invoke(TestUtil.Find<Button>(c).Single(b => b.Text == "Run"), new object[] { EventArgs.Empty });
            return TestUtil.Find<Label>(c).Last().Text;
        }

        static DataTable Grid(Control c) => (DataTable)TestUtil.Find<DataGridView>(c).First().DataSource;

        [Fact]
        public void MongoQueryShowsTheFilteredProjectedSortedLimitedDocumentsAndTheirCount()
        {
            var q = Open<MongoQueryControl>("btnMongoQuery_Click");
            Assert.Contains("people", TestUtil.Find<ComboBox>(q).First().Items.Cast<string>());
            Set(q, "collectionBox", "people");
            // n > 3 without c1 leaves n = 5, 6, 8, 9, 11, 12; sorted descending and limited to 4,
            // that gives p12, p11, p9, p8.
            Set(q, "filterBox", "{ n: { $gt: 3 }, city: { $ne: 'c1' } }");
            Set(q, "projectionBox", "{ name: 1, _id: 0 }");
            Set(q, "sortBox", "{ n: -1 }");
            Set(q, "limitBox", "4");
            Assert.Equal("4 document(s)", Run(q));
            // The server query has no projection and no limit, so Take(4) applies the limit here.
            var expected = Cmd("{ find: 'people', filter: { n: { $gt: 3 }, city: { $ne: 'c1' } }, sort: { n: -1 } }")["cursor"]["firstBatch"].AsBsonArray
                .Take(4).Select(d => d["name"].AsString).ToArray();
            var grid = Grid(q);
            Assert.Equal(new[] { "name" }, grid.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(expected, grid.Rows.Cast<DataRow>().Select(r => (string)r["name"]));
            var tree = TestUtil.Find<TreeView>(q).Single();
            Assert.Equal(expected.Select(n => "name: " + n), tree.Nodes.Cast<TreeNode>().Select(n => n.Nodes.Cast<TreeNode>().Single().Text));

            // Unfinished JSON is reported with the name of its box in front; a filter that parses
            // but uses an unknown operator gets the server's error text.
            Set(q, "filterBox", "{ n: ");
            Assert.StartsWith("filter: ", Run(q));
            Set(q, "filterBox", "{ n: { $bad: 1 } }");
            Assert.Contains("unknown operator: $bad", Run(q));
        }

        // emit(this.city, 1) summed by reduce gives, per city, what count gives with the same query.
        [Fact]
        public void MapReduceInlineSumsMatchCountPerCity()
        {
            var mr = Open<MapReduceControl>("btnMapReduce_Click");
            Set(mr, "collectionBox", "people");
            Set(mr, "mapBox", "function () { emit(this.city, 1); }");
            // n > 2 drops p1 and p2, which leaves 4 people in c0 and 3 each in c1 and c2. The
            // values are compared as doubles, so it doesn't matter if the count and the reduced
            // sum use different numeric types.
            Set(mr, "queryBox", "{ n: { $gt: 2 } }");
            Assert.StartsWith("3 document(s)", Run(mr));
            var rows = Grid(mr).Rows.Cast<DataRow>().ToList();
            Assert.Equal(new[] { "c0", "c1", "c2" }, rows.Select(r => (string)r["_id"]));
            foreach (var r in rows)
                Assert.Equal(Cmd("{ count: 'people', query: { n: { $gt: 2 }, city: '" + r["_id"] + "' } }")["n"].ToDouble(), Convert.ToDouble(r["value"]));
        }

        [Fact]
        public void MapReduceToACollectionWritesThatCollection()
        {
            var mr = Open<MapReduceControl>("btnMapReduce_Click");
            Set(mr, "collectionBox", "people");
            Set(mr, "mapBox", "function () { emit(this.city, this.n); }");
            // With an output collection, the results are stored in that collection and the message
            // names it. The sums are c0 = 30, c1 = 22 and c2 = 26.
            Set(mr, "outBox", "totals");
            Assert.Contains("result: totals", Run(mr));
            var stored = Cmd("{ find: 'totals' }")["cursor"]["firstBatch"].AsBsonArray.Cast<BsonDocument>().ToList();
            Assert.Equal(3, stored.Count);
            Assert.Equal(stored.Select(d => d["_id"].AsString + "=" + d["value"].ToDouble()), Grid(mr).Rows.Cast<DataRow>().Select(r => r["_id"] + "=" + Convert.ToDouble(r["value"])));
            foreach (var d in stored)
            {
                // An aggregate that sums n over the city's documents gives the expected value
                // without going through map-reduce.
                var sum = Cmd("{ aggregate: 'people', pipeline: [ { $match: { city: '" + d["_id"] + "' } }, { $group: { _id: null, s: { $sum: '$n' } } } ], cursor: {} }");
                Assert.Equal(sum["cursor"]["firstBatch"][0]["s"].ToDouble(), d["value"].ToDouble());
            }
        }
    }
}
