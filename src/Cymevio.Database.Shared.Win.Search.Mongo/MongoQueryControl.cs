/*
 * MongoDB search tabs. The base class fills a collection picker and adds a Run button whose
 * returned text, or exception message, goes into a label on the input bar. MongoQueryControl
 * builds a find command from its boxes, sends it to the provider as JSON, and shows the returned
 * first batch both as a grid table and as a tree. Each run goes through Json, Command and Show in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MongoDB.Bson;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Provider.Mongo;
using Cymevio.Database.Shared.Win.DataView;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Shared.Win.Search.Mongo
{
    // Base of the MongoDB tabs: a collection picker (the current database's collections) and a Run button whose
    // outcome or error message shows beside it; documents show in the grid.
    public class BaseMongoControl : BaseSearchControl
    {
        protected readonly ComboBox collectionBox = new ComboBox { Width = 150 };
        protected readonly Label message = new Label { AutoSize = true, Margin = new Padding(6, 7, 0, 0) };

        public BaseMongoControl()
        {
            AddInput("Collection", collectionBox);
        }

        public override void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            base.InitEditor(provider, parentForm, ifsp, hint);
            Try(() => {
                // The object list is loaded first because the collection names are read from
                // CurrentDatabase right after.
                provider.LoadTableList(false);
                collectionBox.Items.AddRange(provider.CurrentDatabase[DbObjectType.Collection].Select(c => c.Name).ToArray());
            });
        }

        protected void AddRun(Func<string> run)
        {
            AddButton("Run", () => {
                // Any exception becomes the label's text instead of propagating, including a
                // FormatException from Json or from a non-numeric limit.
                try { message.Text = run(); }
                catch (Exception ex) { message.Text = ex.Message; }
            });
            // The label is placed right after the Run button.
            bar.Controls.Add(message);
        }

        protected BsonDocument Command(BsonDocument command)
        {
            // Serialises the command to JSON text for the provider's RunCommand, which returns the
            // reply document; the cast requires a MongoProvider.
            return ((MongoProvider)provider).RunCommand(command.ToJson());
        }

        // The box's JSON document; null when it is empty. Bad JSON fails with the box's name.
        protected static BsonDocument Json(string name, TextBox box)
        {
            // Whitespace-only text counts as empty, but the untrimmed text is what gets parsed.
            try { return box.Text.Trim().Length == 0 ? null : BsonDocument.Parse(box.Text); }
            catch (Exception ex) { throw new FormatException(name + ": " + ex.Message, ex); }
        }

        protected List<BsonDocument> Show(BsonValue docs)
        {
            // AsBsonArray throws when docs is not an array, and the cast throws on any element
            // that is not a document; the same list feeds the grid and is returned to the caller.
            var list = docs.AsBsonArray.Cast<BsonDocument>().ToList();
            resultGrid.DataSource = MongoCommand.ToTable(list);
            return list;
        }
    }

    // Form-based MongoDB find: filter, projection and sort as JSON and a limit; the documents show in the grid and as a tree.
    public class MongoQueryControl : BaseMongoControl
    {
        private readonly TextBox filterBox = new TextBox { Width = 220 }, projectionBox = new TextBox { Width = 150 }, sortBox = new TextBox { Width = 120 }, limitBox = new TextBox { Width = 50 };
        private readonly TreeDataView tree = new TreeDataView(null, null, false, true) { Dock = DockStyle.Right, Width = 350 };

        public MongoQueryControl()
        {
            AddInput("Filter", filterBox);
            AddInput("Projection", projectionBox);
            AddInput("Sort", sortBox);
            AddInput("Limit", limitBox);
            AddRun(Run);
            // WinForms docks later-added controls first, so the tree takes the right edge and the
            // splitter sits just inside it; SendToBack makes the bar dock before both so it spans
            // the full width.
            Controls.Add(new Splitter { Dock = DockStyle.Right });
            Controls.Add(tree);
            bar.SendToBack();
            // Starts the tree with no documents before the first run.
            tree.PopulateData(null, "", false, 1, 0);
        }

        private string Run()
        {
            // The collection name is taken as typed, so a name missing from the list is sent too.
            var find = new BsonDocument("find", collectionBox.Text);
            // Only non-empty boxes add a field; e.g. a filter of {"age": 5} alone gives { find:
            // <collection>, filter: { age: 5 } }.
            foreach (var entry in new[] { new KeyValuePair<string, TextBox>("filter", filterBox), new KeyValuePair<string, TextBox>("projection", projectionBox),
                new KeyValuePair<string, TextBox>("sort", sortBox) })
            {
                var d = Json(entry.Key, entry.Value);
                if (d != null) find[entry.Key] = d;
            }
            if (limitBox.Text.Trim().Length > 0) find["limit"] = int.Parse(limitBox.Text);
            // Only cursor.firstBatch of the find reply is read; no further batches are fetched.
            var docs = Show(Command(find)["cursor"]["firstBatch"]);
            tree.PopulateData(docs, collectionBox.Text, false, 1, 0);
            // E.g. three documents give "3 document(s)", which AddRun puts in the label.
            return docs.Count + " document(s)";
        }
    }
}
