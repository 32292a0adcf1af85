// Part of the MongoDB stand-in written for this project: the data it holds and the commands it answers.
// Add a command with Commands["name"] = (db, cmd) => reply; an aggregation stage with Stages["$name"].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MongoDB.Bson;

namespace MongoServer
{
    public class Collection
    {
        public readonly List<BsonDocument> Docs = new List<BsonDocument>();
        public readonly List<BsonDocument> Indexes = new List<BsonDocument> { new BsonDocument { { "v", 2 }, { "key", new BsonDocument("_id", 1) }, { "name", "_id_" } } };
    }

    public partial class Server
    {
        public const string Version = "6.0.0";
        public readonly SortedDictionary<string, SortedDictionary<string, Collection>> Databases = new SortedDictionary<string, SortedDictionary<string, Collection>>(StringComparer.Ordinal);
        public readonly Dictionary<string, Func<string, BsonDocument, BsonDocument>> Commands = new Dictionary<string, Func<string, BsonDocument, BsonDocument>>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, Func<IEnumerable<BsonDocument>, BsonValue, IEnumerable<BsonDocument>>> Stages = new Dictionary<string, Func<IEnumerable<BsonDocument>, BsonValue, IEnumerable<BsonDocument>>>();
        private readonly Dictionary<long, KeyValuePair<string, List<BsonDocument>>> cursors = new Dictionary<long, KeyValuePair<string, List<BsonDocument>>>();
        private readonly Dictionary<string, long> counters = new Dictionary<string, long> { { "insert", 0 }, { "query", 0 }, { "update", 0 }, { "delete", 0 }, { "getmore", 0 }, { "command", 0 } };
        private readonly DateTime started = DateTime.UtcNow;
        private long cursorId;

        private void Count(string command)
        {
            string c = command.ToLowerInvariant();
            counters[c == "find" ? "query" : counters.ContainsKey(c) ? c : "command"]++;
        }

        public Collection Get(string db, string name, bool create)
        {
            if (!Databases.TryGetValue(db, out var d))
            {
                if (!create) return null;
                Databases[db] = d = new SortedDictionary<string, Collection>(StringComparer.Ordinal);
            }
            if (!d.TryGetValue(name, out var c) && create) d[name] = c = new Collection();
            return c;
        }

        private Collection Need(string db, string name) => Get(db, name, false) ?? throw new CommandError(26, "NamespaceNotFound", "ns does not exist: " + db + "." + name);

        private IEnumerable<Collection> Colls(string db) => Databases.TryGetValue(db, out var d) ? d.Values : Enumerable.Empty<Collection>();

        private void Register()
        {
            // The admin database holds what a new server holds: its feature compatibility version.
            Get("admin", "system.version", true).Docs.Add(new BsonDocument { { "_id", "featureCompatibilityVersion" }, { "version", "6.0" } });
            Commands["hello"] = Commands["isMaster"] = (db, c) => new BsonDocument {
                { "helloOk", true }, { "ismaster", true }, { "isWritablePrimary", true }, { "maxBsonObjectSize", 16777216 }, { "maxMessageSizeBytes", 48000000 },
                { "maxWriteBatchSize", 100000 }, { "localTime", DateTime.UtcNow }, { "logicalSessionTimeoutMinutes", 30 }, { "minWireVersion", 0 }, { "maxWireVersion", 17 }, { "readOnly", false } };
            Commands["ping"] = Commands["endSessions"] = (db, c) => new BsonDocument();
            Commands["buildInfo"] = (db, c) => new BsonDocument { { "version", Version }, { "versionArray", new BsonArray { 6, 0, 0, 0 } }, { "gitVersion", "stand-in" },
                { "bits", IntPtr.Size * 8 }, { "maxBsonObjectSize", 16777216 }, { "storageEngines", new BsonArray { "memory" } } };
            Commands["listDatabases"] = ListDatabases;
            Commands["listCollections"] = (db, c) => Cursor(db + ".$cmd.listCollections", Databases.TryGetValue(db, out var d)
                ? d.Select(kv => new BsonDocument { { "name", kv.Key }, { "type", "collection" }, { "options", new BsonDocument() }, { "info", new BsonDocument("readOnly", false) },
                    { "idIndex", kv.Value.Indexes[0] } }).Where(x => Match(x, Filter(c, "filter"))).ToList() : new List<BsonDocument>(), c);
            Commands["create"] = (db, c) => {
                if (Get(db, c["create"].AsString, false) != null) throw new CommandError(48, "NamespaceExists", "Collection " + db + "." + c["create"] + " already exists");
                Get(db, c["create"].AsString, true);
                return new BsonDocument();
            };
            Commands["drop"] = (db, c) => {
                int n = Need(db, c["drop"].AsString).Indexes.Count;
                Databases[db].Remove(c["drop"].AsString);
                if (Databases[db].Count == 0) Databases.Remove(db);
                return new BsonDocument { { "ns", db + "." + c["drop"] }, { "nIndexesWas", n } };
            };
            Commands["dropDatabase"] = (db, c) => { Databases.Remove(db); return new BsonDocument("dropped", db); };
            Commands["find"] = Find;
            Commands["getMore"] = GetMore;
            Commands["killCursors"] = (db, c) => {
                var ids = c["cursors"].AsBsonArray;
                var killed = new BsonArray(ids.Where(i => cursors.Remove(i.ToInt64())));
                return new BsonDocument { { "cursorsKilled", killed }, { "cursorsNotFound", new BsonArray(ids.Except(killed)) }, { "cursorsAlive", new BsonArray() }, { "cursorsUnknown", new BsonArray() } };
            };
            Commands["count"] = (db, c) => {
                var docs = Query(Get(db, c["count"].AsString, false), Filter(c, "query")).Skip(c.GetValue("skip", 0).ToInt32());
                int limit = Math.Abs(c.GetValue("limit", 0).ToInt32());
                return new BsonDocument("n", (limit > 0 ? docs.Take(limit) : docs).Count());
            };
            Commands["aggregate"] = (db, c) => {
                IEnumerable<BsonDocument> docs = Query(Get(db, c["aggregate"].AsString, false), null);
                foreach (BsonDocument stage in c["pipeline"].AsBsonArray)
                {
                    var e = stage.GetElement(0);
                    if (!Stages.TryGetValue(e.Name, out var run)) throw new CommandError(40324, "Location40324", "Unrecognized pipeline stage name: '" + e.Name + "'");
                    docs = run(docs, e.Value);
                }
                return Cursor(db + "." + c["aggregate"], docs.ToList(), c);
            };
            // Only the stages registered here run. $unwind, $lookup, $addFields and the rest fail
            // as unrecognized stage names, whereas MongoDB runs them.
            Stages["$match"] = (d, v) => d.Where(x => Match(x, v.AsBsonDocument));
            Stages["$sort"] = (d, v) => Sort(d, v.AsBsonDocument);
            Stages["$skip"] = (d, v) => d.Skip(v.ToInt32());
            Stages["$limit"] = (d, v) => d.Take(v.ToInt32());
            Stages["$project"] = (d, v) => d.Select(x => Project(x, v.AsBsonDocument));
            Stages["$count"] = (d, v) => new[] { new BsonDocument(v.AsString, d.Count()) };
            Stages["$group"] = Group;
            Commands["insert"] = Insert;
            Commands["update"] = Update;
            Commands["delete"] = (db, c) => {
                var coll = Get(db, c["delete"].AsString, false);
                int n = 0;
                foreach (BsonDocument del in c["deletes"].AsBsonArray)
                {
                    if (coll == null) continue;
                    var hits = Query(coll, del["q"].AsBsonDocument).Take(del.GetValue("limit", 0).ToInt32() == 1 ? 1 : int.MaxValue).ToList();
                    n += coll.Docs.RemoveAll(x => hits.Any(h => ReferenceEquals(h, x)));
                }
                return new BsonDocument("n", n);
            };
            Commands["createIndexes"] = CreateIndexes;
            Commands["listIndexes"] = (db, c) => Cursor(db + "." + c["listIndexes"], Need(db, c["listIndexes"].AsString).Indexes.ToList(), c);
            Commands["dropIndexes"] = Commands["deleteIndexes"] = DropIndexes;
            // Indexes here are computed from the documents when used, so rebuilding them leaves them as they are.
            Commands["reIndex"] = (db, c) => {
                var coll = Need(db, c["reIndex"].AsString);
                return new BsonDocument { { "nIndexesWas", coll.Indexes.Count }, { "nIndexes", coll.Indexes.Count }, { "indexes", new BsonArray(coll.Indexes) } };
            };
            Commands["dbStats"] = (db, c) => {
                var cs = Colls(db).ToList();
                long data = cs.Sum(DataSize), index = cs.Sum(IndexSize), objects = cs.Sum(x => (long)x.Docs.Count);
                return new BsonDocument { { "db", db }, { "collections", cs.Count }, { "views", 0 }, { "objects", objects }, { "avgObjSize", objects == 0 ? 0.0 : (double)data / objects },
                    { "dataSize", data }, { "storageSize", data }, { "indexes", cs.Sum(x => x.Indexes.Count) }, { "indexSize", index }, { "totalSize", data + index }, { "scaleFactor", 1 } };
            };
            Commands["collStats"] = (db, c) => {
                var coll = Need(db, c["collStats"].AsString);
                long data = DataSize(coll);
                var sizes = new BsonDocument(coll.Indexes.Select(ix => new BsonElement(ix["name"].AsString, IndexSize(coll, ix))));
                return new BsonDocument { { "ns", db + "." + c["collStats"] }, { "count", coll.Docs.Count }, { "size", data }, { "avgObjSize", coll.Docs.Count == 0 ? 0 : data / coll.Docs.Count },
                    { "storageSize", data }, { "nindexes", coll.Indexes.Count }, { "totalIndexSize", IndexSize(coll) }, { "totalSize", data + IndexSize(coll) }, { "indexSizes", sizes } };
            };
            Commands["serverStatus"] = (db, c) => {
                var up = DateTime.UtcNow - started;
                return new BsonDocument { { "host", Environment.MachineName + ":" + Port }, { "version", Version }, { "process", "mongod" }, { "pid", (long)System.Diagnostics.Process.GetCurrentProcess().Id },
                    { "uptime", Math.Floor(up.TotalSeconds) }, { "uptimeMillis", (long)up.TotalMilliseconds }, { "localTime", DateTime.UtcNow },
                    { "connections", new BsonDocument { { "current", current }, { "totalCreated", created } } },
                    { "opcounters", new BsonDocument(counters.Select(kv => new BsonElement(kv.Key, kv.Value))) } };
            };
            Commands["mapReduce"] = MapReduce;
        }

        private BsonDocument ListDatabases(string db, BsonDocument c)
        {
            var list = Databases.Select(d => {
                long size = d.Value.Values.Sum(x => DataSize(x) + IndexSize(x));
                return new BsonDocument { { "name", d.Key }, { "sizeOnDisk", size }, { "empty", d.Value.Values.All(x => x.Docs.Count == 0) } };
            }).Where(x => Match(x, Filter(c, "filter"))).ToList();
            return new BsonDocument { { "databases", new BsonArray(list) }, { "totalSize", list.Sum(x => x["sizeOnDisk"].ToInt64()) } };
        }

        private static BsonDocument Filter(BsonDocument c, string name) => c.GetValue(name, null) as BsonDocument;

        private static long DataSize(Collection c) => c.Docs.Sum(d => (long)d.ToBson().Length);
        private static long IndexSize(Collection c) => c.Indexes.Sum(ix => IndexSize(c, ix));
        private static long IndexSize(Collection c, BsonDocument ix) => c.Docs.Sum(d => (long)Key(d, ix).ToBson().Length);

        // An index's key of a document: the values of its fields (null where missing).
        private static BsonDocument Key(BsonDocument d, BsonDocument ix) =>
            new BsonDocument(ix["key"].AsBsonDocument.Select(k => new BsonElement(k.Name, Lookup(d, k.Name).FirstOrDefault() ?? BsonNull.Value)));

        #region Cursors
        // The first batch (cursor.batchSize or batchSize, default 101); the rest waits for getMore under a cursor id.
        private BsonDocument Cursor(string ns, List<BsonDocument> docs, BsonDocument c, bool single = false)
        {
            var size = c.GetValue("batchSize", null) ?? (c.GetValue("cursor", null) as BsonDocument)?.GetValue("batchSize", null);
            int batch = single ? docs.Count : size == null ? 101 : size.ToInt32();
            long id = 0;
            if (docs.Count > batch) cursors[id = ++cursorId] = new KeyValuePair<string, List<BsonDocument>>(ns, docs.Skip(batch).ToList());
            return new BsonDocument("cursor", new BsonDocument { { "firstBatch", new BsonArray(docs.Take(batch)) }, { "id", id }, { "ns", ns } });
        }

        private BsonDocument GetMore(string db, BsonDocument c)
        {
            long id = c["getMore"].ToInt64();
            if (!cursors.TryGetValue(id, out var cur)) throw new CommandError(43, "CursorNotFound", "cursor id " + id + " not found");
            // Without batchSize, this returns every remaining document in one batch. MongoDB caps
            // a getMore batch at 16 MiB.
            var batch = cur.Value.Take(c.GetValue("batchSize", int.MaxValue).ToInt32()).ToList();
            cur.Value.RemoveRange(0, batch.Count);
            if (cur.Value.Count == 0) { cursors.Remove(id); id = 0; }
            return new BsonDocument("cursor", new BsonDocument { { "nextBatch", new BsonArray(batch) }, { "id", id }, { "ns", cur.Key } });
        }

        private BsonDocument Find(string db, BsonDocument c)
        {
            var docs = Query(Get(db, c["find"].AsString, false), Filter(c, "filter"));
            if (c.Contains("sort")) docs = Sort(docs, c["sort"].AsBsonDocument);
            docs = docs.Skip(c.GetValue("skip", 0).ToInt32());
            int limit = c.GetValue("limit", 0).ToInt32();
            if (limit != 0) docs = docs.Take(Math.Abs(limit));
            var p = Filter(c, "projection");
            return Cursor(db + "." + c["find"], docs.Select(d => Project(d, p)).ToList(), c, limit < 0 || c.GetValue("singleBatch", false).ToBoolean());
        }
        #endregion

        #region Writes
        private static BsonDocument WriteResult(BsonDocument r, BsonArray errors)
        {
            if (errors.Count > 0) r["writeErrors"] = errors;
            return r;
        }

        private static BsonDocument WriteError(int index, CommandError e) => new BsonDocument { { "index", index }, { "code", e.Code }, { "errmsg", e.Message } };

        // Unique indexes (and _id) refuse a document whose key another document (not self) already has.
        private static void CheckUnique(string ns, Collection coll, BsonDocument doc, BsonDocument self)
        {
            foreach (var ix in coll.Indexes.Where(x => x["name"] == "_id_" || x.GetValue("unique", false).ToBoolean()))
            {
                var key = Key(doc, ix);
                if (coll.Docs.Any(o => !ReferenceEquals(o, self) && Key(o, ix).CompareTo(key) == 0))
                    throw new CommandError(11000, "DuplicateKey", "E11000 duplicate key error collection: " + ns + " index: " + ix["name"] + " dup key: " + key.ToJson());
            }
        }

        private BsonDocument Insert(string db, BsonDocument c)
        {
            var coll = Get(db, c["insert"].AsString, true);
            var docs = c["documents"].AsBsonArray;
            var errors = new BsonArray();
            int n = 0;
            for (int i = 0; i < docs.Count; i++)
                try
                {
                    var doc = docs[i].AsBsonDocument;
                    if (!doc.Contains("_id")) doc.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
                    CheckUnique(db + "." + c["insert"], coll, doc, null);
                    coll.Docs.Add(doc);
                    n++;
                }
                catch (CommandError e)
                {
                    errors.Add(WriteError(i, e));
                    if (c.GetValue("ordered", true).ToBoolean()) break;
                }
            return WriteResult(new BsonDocument("n", n), errors);
        }

        private BsonDocument Update(string db, BsonDocument c)
        {
            string ns = db + "." + c["update"];
            var coll = Get(db, c["update"].AsString, false);
            var errors = new BsonArray();
            var upserted = new BsonArray();
            int n = 0, modified = 0;
            var updates = c["updates"].AsBsonArray;
            for (int i = 0; i < updates.Count; i++)
                try
                {
                    var u = updates[i].AsBsonDocument;
                    var q = u["q"].AsBsonDocument;
                    var hits = Query(coll, q).Take(u.GetValue("multi", false).ToBoolean() ? int.MaxValue : 1).ToList();
                    foreach (var old in hits)
                    {
                        var doc = Apply(old, u["u"], false);
                        CheckUnique(ns, coll, doc, old);
                        n++;
                        if (doc.Equals(old)) continue;
                        coll.Docs[coll.Docs.FindIndex(x => ReferenceEquals(x, old))] = doc;
                        modified++;
                    }
                    if (hits.Count == 0 && u.GetValue("upsert", false).ToBoolean())
                    {
                        var seed = new BsonDocument();
                        foreach (var e in q.Where(e => !e.Name.StartsWith("$") && !IsOps(e.Value))) Set(seed, e.Name, e.Value);
                        var doc = Apply(seed, u["u"], true);
                        if (!doc.Contains("_id")) doc.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
                        coll = coll ?? Get(db, c["update"].AsString, true);
                        CheckUnique(ns, coll, doc, null);
                        coll.Docs.Add(doc);
                        n++;
                        upserted.Add(new BsonDocument { { "index", i }, { "_id", doc["_id"] } });
                    }
                }
                catch (CommandError e)
                {
                    errors.Add(WriteError(i, e));
                    if (c.GetValue("ordered", true).ToBoolean()) break;
                }
            var r = new BsonDocument { { "n", n }, { "nModified", modified } };
            if (upserted.Count > 0) r["upserted"] = upserted;
            return WriteResult(r, errors);
        }

        // A replacement document (keeping _id) or update operators applied to a copy.
        private static BsonDocument Apply(BsonDocument doc, BsonValue spec, bool insert)
        {
            var u = spec as BsonDocument ?? throw new CommandError(2, "BadValue", "Update pipelines are not supported.");
            if (!IsOps(u))
            {
                var r = new BsonDocument();
                var id = doc.GetValue("_id", null) ?? u.GetValue("_id", null);
                if (id != null) r["_id"] = id;
                foreach (var e in u) if (e.Name != "_id") r.Add(e);
                return r;
            }
            var d = (BsonDocument)doc.DeepClone();
            foreach (var op in u)
                foreach (var f in op.Value.AsBsonDocument)
                    switch (op.Name)
                    {
                        case "$set": Set(d, f.Name, f.Value); break;
                        case "$setOnInsert": if (insert) Set(d, f.Name, f.Value); break;
                        case "$unset": Unset(d, f.Name); break;
                        case "$inc": Set(d, f.Name, Add(Lookup(d, f.Name).FirstOrDefault() ?? 0, f.Value)); break;
                        // A field holding something other than an array is replaced here by a
                        // one-element array, and a {$each: ...} value is pushed as a single
                        // document. MongoDB rejects the first and adds each listed element for the
                        // second.
                        case "$push": Set(d, f.Name, new BsonArray((Lookup(d, f.Name).FirstOrDefault() as BsonArray ?? new BsonArray()).Concat(new[] { f.Value }))); break;
                        // Operators such as $addToSet, $rename, $pull, $mul or $min fail here with
                        // FailedToParse, whereas MongoDB applies them.
                        default: throw new CommandError(9, "FailedToParse", "Unknown modifier: " + op.Name);
                    }
            return d;
        }

        private static BsonValue Add(BsonValue a, BsonValue b)
        {
            if (a.IsDouble || b.IsDouble) return a.ToDouble() + b.ToDouble();
            long s = a.ToInt64() + b.ToInt64();
            return a.IsInt64 || b.IsInt64 || s != (int)s ? (BsonValue)s : (int)s;
        }

        private static void Set(BsonDocument d, string path, BsonValue v)
        {
            var parts = path.Split('.');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!(d.GetValue(parts[i], null) is BsonDocument n)) d[parts[i]] = n = new BsonDocument();
                d = n;
            }
            d[parts[parts.Length - 1]] = v;
        }

        private static void Unset(BsonDocument d, string path)
        {
            int dot = path.LastIndexOf('.');
            if ((dot < 0 ? d : Lookup(d, path.Substring(0, dot)).FirstOrDefault()) is BsonDocument p) p.Remove(path.Substring(dot + 1));
        }
        #endregion

        #region Indexes
        private BsonDocument CreateIndexes(string db, BsonDocument c)
        {
            string name = c["createIndexes"].AsString;
            bool created = Get(db, name, false) == null;
            var coll = Get(db, name, true);
            int before = coll.Indexes.Count;
            foreach (BsonDocument spec in c["indexes"].AsBsonArray)
            {
                var key = spec["key"].AsBsonDocument;
                var ix = new BsonDocument { { "v", 2 }, { "key", key }, { "name", spec.GetValue("name", string.Join("_", key.Select(k => k.Name + "_" + k.Value))) } };
                foreach (var e in spec) if (!ix.Contains(e.Name)) ix.Add(e);
                var same = coll.Indexes.FirstOrDefault(x => x["name"] == ix["name"] || x["key"].Equals(key));
                if (same != null && same.Equals(ix)) continue;
                if (same != null) throw new CommandError(85, "IndexOptionsConflict", "An index with name '" + same["name"] + "' or key " + key.ToJson() + " already exists with different options.");
                if (ix.GetValue("unique", false).ToBoolean())
                    for (int i = 0; i < coll.Docs.Count; i++)
                        for (int j = 0; j < i; j++)
                            if (Key(coll.Docs[i], ix).CompareTo(Key(coll.Docs[j], ix)) == 0)
                                throw new CommandError(11000, "DuplicateKey", "E11000 duplicate key error collection: " + db + "." + name + " index: " + ix["name"] + " dup key: " + Key(coll.Docs[i], ix).ToJson());
                coll.Indexes.Add(ix);
            }
            return new BsonDocument { { "createdCollectionAutomatically", created }, { "numIndexesBefore", before }, { "numIndexesAfter", coll.Indexes.Count } };
        }

        // index: "*" (all but _id_), a name, a key document, or a list of names.
        private BsonDocument DropIndexes(string db, BsonDocument c)
        {
            var coll = Need(db, c[0].AsString);
            int was = coll.Indexes.Count;
            var which = c["index"];
            if (which == "*") coll.Indexes.RemoveAll(x => x["name"] != "_id_");
            else
                foreach (var w in which as BsonArray ?? new BsonArray { which })
                {
                    var ix = coll.Indexes.FirstOrDefault(x => w.IsString ? x["name"] == w : x["key"].Equals(w))
                        ?? throw new CommandError(27, "IndexNotFound", "index not found with name [" + w + "]");
                    if (ix["name"] == "_id_") throw new CommandError(72, "InvalidOptions", "cannot drop _id index");
                    coll.Indexes.Remove(ix);
                }
            return new BsonDocument("nIndexesWas", was);
        }
        #endregion

        #region Queries
        public static IEnumerable<BsonDocument> Query(Collection coll, BsonDocument filter) =>
            coll == null ? Enumerable.Empty<BsonDocument>() : coll.Docs.Where(d => filter == null || Match(d, filter)).ToList();

        // The values a dotted path reaches, through arrays of documents; none when the field is missing.
        public static List<BsonValue> Lookup(BsonValue v, string path) => Lookup(v, path.Split('.'), 0);

        private static List<BsonValue> Lookup(BsonValue v, string[] parts, int i)
        {
            if (i == parts.Length) return new List<BsonValue> { v };
            if (v is BsonDocument d) return d.TryGetValue(parts[i], out var x) ? Lookup(x, parts, i + 1) : new List<BsonValue>();
            if (v is BsonArray a)
                return int.TryParse(parts[i], out int k) ? (k < a.Count ? Lookup(a[k], parts, i + 1) : new List<BsonValue>())
                    : a.OfType<BsonDocument>().SelectMany(e => Lookup(e, parts, i)).ToList();
            return new List<BsonValue>();
        }

        private static bool IsOps(BsonValue v) => v is BsonDocument d && d.ElementCount > 0 && d.GetElement(0).Name.StartsWith("$");

        public static bool Match(BsonDocument doc, BsonDocument filter)
        {
            if (filter == null) return true;
            foreach (var e in filter)
            {
                bool ok;
                switch (e.Name)
                {
                    case "$and": ok = e.Value.AsBsonArray.All(f => Match(doc, f.AsBsonDocument)); break;
                    case "$or": ok = e.Value.AsBsonArray.Any(f => Match(doc, f.AsBsonDocument)); break;
                    case "$nor": ok = !e.Value.AsBsonArray.Any(f => Match(doc, f.AsBsonDocument)); break;
                    case "$comment": ok = true; break;
                    default: ok = Cond(Lookup(doc, e.Name), e.Value); break;
                }
                if (!ok) return false;
            }
            return true;
        }

        private static bool Cond(List<BsonValue> vals, BsonValue cond)
        {
            if (cond is BsonRegularExpression re) return Flat(vals).Any(v => v.IsString && re.ToRegex().IsMatch(v.AsString));
            if (!IsOps(cond)) return Eq(vals, cond);
            var ops = cond.AsBsonDocument;
            return ops.All(op => Op(vals, op.Name, op.Value, ops));
        }

        private static IEnumerable<BsonValue> Flat(List<BsonValue> vals) => vals.Concat(vals.OfType<BsonArray>().SelectMany(a => a));

        private static bool Eq(List<BsonValue> vals, BsonValue a) => vals.Count == 0 ? a.IsBsonNull : Flat(vals).Any(v => v.CompareTo(a) == 0);

        // Ordering operators compare numbers with numbers and other values with values of their own type.
        private static bool Cmp(List<BsonValue> vals, BsonValue a, Func<int, bool> test) =>
            Flat(vals).Any(v => (v.IsNumeric && a.IsNumeric || v.BsonType == a.BsonType) && test(v.CompareTo(a)));

        private static bool Op(List<BsonValue> vals, string op, BsonValue a, BsonDocument ops)
        {
            switch (op)
            {
                case "$eq": return Eq(vals, a);
                case "$ne": return !Eq(vals, a);
                case "$gt": return Cmp(vals, a, r => r > 0);
                case "$gte": return Cmp(vals, a, r => r >= 0);
                case "$lt": return Cmp(vals, a, r => r < 0);
                case "$lte": return Cmp(vals, a, r => r <= 0);
                case "$in": return a.AsBsonArray.Any(x => Cond(vals, x));
                case "$nin": return !a.AsBsonArray.Any(x => Cond(vals, x));
                case "$exists": return vals.Count > 0 == a.ToBoolean();
                case "$not": return !Cond(vals, a);
                case "$regex": return Cond(vals, a as BsonRegularExpression ?? new BsonRegularExpression(a.AsString, ops.GetValue("$options", "").AsString));
                case "$options": return true;
                case "$size": return vals.Any(v => v is BsonArray x && x.Count == a.ToInt32());
                case "$all": return a.AsBsonArray.All(x => Eq(vals, x));
                case "$elemMatch": return vals.OfType<BsonArray>().Any(x => x.Any(el => el is BsonDocument ed && !IsOps(a) ? Match(ed, a.AsBsonDocument) : Cond(new List<BsonValue> { el }, a)));
                // Query operators such as $type, $mod or $expr fail here with BadValue, whereas
                // MongoDB evaluates them.
                default: throw new CommandError(2, "BadValue", "unknown operator: " + op);
            }
        }

        public static IEnumerable<BsonDocument> Sort(IEnumerable<BsonDocument> docs, BsonDocument spec)
        {
            IOrderedEnumerable<BsonDocument> o = null;
            foreach (var e in spec)
            {
                // A field holding an array sorts here by the array as one value. MongoDB sorts
                // ascending by its smallest element and descending by its largest.
                Func<BsonDocument, BsonValue> key = d => Lookup(d, e.Name).FirstOrDefault() ?? BsonNull.Value;
                bool desc = e.Value.ToInt32() < 0;
                o = o == null ? (desc ? docs.OrderByDescending(key) : docs.OrderBy(key)) : desc ? o.ThenByDescending(key) : o.ThenBy(key);
            }
            return o ?? docs;
        }

        private static bool Truthy(BsonValue v) => v.IsBoolean ? v.AsBoolean : !v.IsNumeric || v.ToDouble() != 0;

        // Inclusion (with _id unless excluded; "$path" values are computed) or exclusion of fields.
        public static BsonDocument Project(BsonDocument d, BsonDocument p)
        {
            if (p == null || p.ElementCount == 0) return d;
            var fields = p.Where(e => e.Name != "_id").ToList();
            // Here an inclusion projection silently drops any exclusions of fields other than _id
            // that it also holds. MongoDB refuses a projection that mixes the two.
            if (fields.Count == 0 || !fields.Any(e => Truthy(e.Value)))
            {
                var x = (BsonDocument)d.DeepClone();
                foreach (var e in p) if (!Truthy(e.Value)) Unset(x, e.Name);
                return x;
            }
            var r = new BsonDocument();
            if (d.Contains("_id") && (!p.Contains("_id") || Truthy(p["_id"]))) r["_id"] = d["_id"];
            foreach (var e in fields.Where(e => Truthy(e.Value)))
            {
                var v = Eval(d, e.Value.IsString ? e.Value : "$" + e.Name);
                if (v != null) Set(r, e.Name, v);
            }
            return r;
        }

        // "$path" is the value at path (null when missing), a document is computed field by field, anything else is itself.
        public static BsonValue Eval(BsonDocument d, BsonValue expr)
        {
            if (expr.IsString && expr.AsString.StartsWith("$")) return Lookup(d, expr.AsString.Substring(1)).FirstOrDefault();
            if (expr is BsonDocument x && !IsOps(x)) return new BsonDocument(x.Select(e => new BsonElement(e.Name, Eval(d, e.Value) ?? BsonNull.Value)));
            return expr;
        }

        // $group: _id an expression; each other field one accumulator ($sum, $avg, $min, $max, $first, $last, $push).
        private IEnumerable<BsonDocument> Group(IEnumerable<BsonDocument> docs, BsonValue spec)
        {
            var s = spec.AsBsonDocument;
            return docs.GroupBy(d => Eval(d, s["_id"]) ?? BsonNull.Value).Select(g => {
                var r = new BsonDocument("_id", g.Key);
                foreach (var f in s.Where(e => e.Name != "_id"))
                {
                    var acc = f.Value.AsBsonDocument.GetElement(0);
                    var vals = g.Select(d => Eval(d, acc.Value)).Where(v => v != null && !v.IsBsonNull).ToList();
                    var nums = vals.Where(v => v.IsNumeric).ToList();
                    switch (acc.Name)
                    {
                        case "$sum": r[f.Name] = nums.Aggregate((BsonValue)0, Add); break;
                        case "$avg": r[f.Name] = nums.Count == 0 ? (BsonValue)BsonNull.Value : nums.Average(v => v.ToDouble()); break;
                        case "$min": r[f.Name] = vals.Count == 0 ? BsonNull.Value : vals.Min(); break;
                        case "$max": r[f.Name] = vals.Count == 0 ? BsonNull.Value : vals.Max(); break;
                        // $first and $last skip null and missing values here. MongoDB takes the
                        // first or last document's value, null included.
                        case "$first": r[f.Name] = vals.FirstOrDefault() ?? BsonNull.Value; break;
                        case "$last": r[f.Name] = vals.LastOrDefault() ?? BsonNull.Value; break;
                        case "$push": r[f.Name] = new BsonArray(vals); break;
                        // $addToSet, $count and other accumulators fail here with this error,
                        // whereas MongoDB computes them.
                        default: throw new CommandError(15952, "Location15952", "unknown group operator '" + acc.Name + "'");
                    }
                }
                return r;
            }).ToList();
        }
        #endregion
    }
}
