// Part of the MongoDB stand-in written for this project: the mapReduce command, its map and reduce run by Jint.
using System;
using System.Collections.Generic;
using System.Linq;
using Jint;
using MongoDB.Bson;
using MongoDB.Bson.IO;

namespace MongoServer
{
    public partial class Server
    {
        // Values cross between BSON and JavaScript as relaxed extended JSON (an ObjectId is { $oid } in JavaScript and again an ObjectId back).
        private static readonly JsonWriterSettings Relaxed = new JsonWriterSettings { OutputMode = JsonOutputMode.RelaxedExtendedJson };

        // map is called with this = each document the query matches and emits (key, value); reduce(key, values) folds the
        // values of a key that has more than one. out: { inline: 1 } returns results; a name or { replace: name } replaces that collection.
        private BsonDocument MapReduce(string db, BsonDocument c)
        {
            string Code(string f) => c.GetValue(f, null) is BsonJavaScript js ? js.Code : c.GetValue(f, null)?.AsString ?? throw new CommandError(40414, "Location40414", "mapReduce requires '" + f + "'");
            var outSpec = c.GetValue("out", null) ?? throw new CommandError(40414, "Location40414", "mapReduce requires 'out'");
            var engine = new Engine();
            var emits = new List<KeyValuePair<string, string>>();
            engine.SetValue("__emit", new Action<string, string>((k, v) => emits.Add(new KeyValuePair<string, string>(k, v))));
            engine.Execute("var __map = (" + Code("map") + "), __reduce = (" + Code("reduce") + ");" +
                "function __j(x) { return JSON.stringify(x === undefined ? null : x); }" +
                "function emit(k, v) { __emit(__j(k), __j(v)); }" +
                "Array.sum = function (a) { return a.reduce(function (s, x) { return s + x; }, 0); };" +
                "function __m(d) { __map.call(JSON.parse(d)); }" +
                "function __r(k, vs) { return __j(__reduce(JSON.parse(k), JSON.parse(vs))); }");
            var input = Query(Get(db, c["mapReduce"].AsString, false), Filter(c, "query")).ToList();
            foreach (var d in input) engine.Invoke("__m", d.ToJson(Relaxed));
            int reduces = 0;
            var results = emits.GroupBy(e => e.Key).Select(g => {
                var vals = g.Select(e => e.Value).ToList();
                string v = vals.Count == 1 ? vals[0] : engine.Invoke("__r", g.Key, "[" + string.Join(",", vals) + "]").AsString();
                if (vals.Count > 1) reduces++;
                return BsonDocument.Parse("{ \"_id\": " + g.Key + ", \"value\": " + v + " }");
            }).OrderBy(r => r["_id"]).ToList();
            var counts = new BsonDocument { { "input", input.Count }, { "emit", emits.Count }, { "reduce", reduces }, { "output", results.Count } };
            if (outSpec is BsonDocument o && o.Contains("inline")) return new BsonDocument { { "results", new BsonArray(results) }, { "counts", counts } };
            string name = outSpec.IsString ? outSpec.AsString : (outSpec as BsonDocument)?.GetValue("replace", null)?.AsString
                ?? throw new CommandError(13522, "Location13522", "out: expected inline, a collection name or { replace: name }");
            var coll = Get(db, name, true);
            coll.Docs.Clear();
            coll.Docs.AddRange(results);
            return new BsonDocument { { "result", name }, { "counts", counts } };
        }
    }
}
