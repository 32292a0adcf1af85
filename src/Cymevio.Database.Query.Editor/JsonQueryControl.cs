using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using MongoDB.Bson;
using Cymevio.Database.Provider.Mongo;
using Cymevio.Database.Shared.Win.DataView;

namespace Cymevio.Database.Query.Editor
{
    // JSON (MongoDB) editor: the text is a database command (e.g. a find command with filter, projection, sort, skip and
    // limit) run on the current database; the documents of its cursor show in a tree, the reply's other fields in Messages.
    public class JsonQueryControl : BaseQueryControl
    {
        public JsonQueryControl()
        {
            AddRunPane();
        }

        protected override string FileExt
        {
            get { return ".json"; }
        }

        protected override string Execute(string text)
        {
            var mongo = provider as MongoProvider;
            if (mongo == null)
            {
                throw new InvalidOperationException("JSON commands run on a MongoDB connection.");
            }
            var watch = Stopwatch.StartNew();
            var reply = mongo.RunCommand(text);
            string head = "";
            var c = reply.GetValue("cursor", null) as BsonDocument;
            if (c != null)
            {
                var docs = c["firstBatch"].AsBsonArray;
                string ns = c.GetValue("ns", "").ToString();
                var view = new TreeDataView(provider, ifsp, false, true) { Dock = DockStyle.Fill };
                view.PopulateData(docs, ns.Substring(ns.IndexOf('.') + 1), false, 1, 0);
                AddPage("Result (" + docs.Count + ")", view);
                head = docs.Count + " document(s)" + Environment.NewLine;
            }
            return head + string.Concat(reply.Where(e => e.Name != "cursor").Select(e => e.Name + ": " + e.Value + Environment.NewLine))
                + "(" + watch.ElapsedMilliseconds + " ms)";
        }
    }
}
