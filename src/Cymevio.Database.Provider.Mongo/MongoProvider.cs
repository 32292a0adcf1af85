/*
 * Plugs MongoDB into the DatabaseProvider base. Catalog and data queries are JSON commands run
 * through the base's ExecuteQuery and ExecuteScalar. LoadTableList calls listCollections and then
 * collStats for each non-view collection, reusing objects already listed; each collection's
 * Indexes node is filled through listIndexes when it is opened. For browsing, GetSelectCmd builds
 * a find command that PageSql pages and CountData turns into a count command, and UpdateData
 * writes a DataTable's changes back as insert, delete and update calls. Db calls
 * ForceOpenConnection on every read, so the direct driver calls for indexes, field paths and edits
 * need no earlier query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using Cymevio.Database.Main;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Provider.Mongo.Data;

namespace Cymevio.Database.Provider.Mongo
{
    // MongoDB through MongoDB.Driver. The base's commands are JSON database commands (see MongoConnection); collections
    // stand where tables stand; a select command is a find command, paged by _id, and edits are written back by _id.
    public class MongoProvider : DatabaseProvider
    {
        public MongoProvider() { ProviderType = ProviderType.MongoDb; }

        protected override DbConnection CreateConnection(string connectionString)
        {
            return new MongoConnection(connectionString);
        }
        protected override string DatabaseKeyword
        {
            get { return null; }
        }
        protected override int DefaultPort
        {
            get { return 27017; }
        }
        protected override string DatabasesSql
        {
            // nameOnly asks listDatabases for names only. The reply's databases array becomes the
            // rows through MongoCommand.Table.
            get { return "{ \"listDatabases\" : 1, \"nameOnly\" : true }"; }
        }

        public IMongoDatabase Db
        {
            get
            {
                ForceOpenConnection();
                return ((MongoConnection)connection).Db;
            }
        }

        private IMongoCollection<BsonDocument> Collection(string name)
        {
            return Db.GetCollection<BsonDocument>(name);
        }
        // The driver's LINQ queryable of a collection's documents (the LINQ to MongoDB scripts' collections).
        public IQueryable<BsonDocument> Queryable(string name)
        {
            return Collection(name).AsQueryable();
        }

        public override void ChangeDatabase(string dbName)
        {
            base.ChangeDatabase(dbName);
            // The open connection is switched as well, so its Db resolves the new name.
            if (connection != null) connection.ChangeDatabase(dbName);
        }

        public override List<DbObjectCategory> GetSchemaObjects()
        {
            return new List<DbObjectCategory> { new DbObjectCategory("Collections", DbObjectType.Collection, Resources.Collection) };
        }

        public override List<DbObject> GetDbObjects(DbObject item, DbObject parent, bool refresh)
        {
            if (item is DbObjectCategory && item.DbObjectType == DbObjectType.Collection)
            {
                LoadTableList(refresh);
                // A copy of the list, so callers cannot change the cached one.
                return new List<DbObject>(CurrentDatabase[DbObjectType.Collection]);
            }
            // parent is the collection node. Each listIndexes row becomes an index object whose
            // properties are the row's fields.
            if (item is DbObjectCategory && item.DbObjectType == DbObjectType.Index)
                return parent == null ? new List<DbObject>() : ExecuteQuery(new BsonDocument("listIndexes", parent.Name).ToJson()).Rows.Cast<DataRow>().Select(r => new DbObject {
                    Name = Str(r, "name"), DbObjectType = DbObjectType.Index, Image = Resources.indexes16, Properties = new DbProperties(r), Catalog = CurrentDatabaseName
                }).ToList();
            return base.GetDbObjects(item, parent, refresh);
        }

        // The current database's collections, with their document count and size; a reload keeps the objects already listed.
        public override void LoadTableList(bool refresh)
        {
            var list = CurrentDatabase[DbObjectType.Collection];
            // A filled list is returned as-is unless refresh is asked. An empty list is queried
            // again on every call.
            if (list.Count > 0 && !refresh) return;
            // Kept so that a refresh updates the same objects, and their Indexes node, instead of
            // replacing them.
            var old = list.OfType<CollectionData>().ToList();
            // Ordinal order puts capitals first, so "Zeta" sorts before "alpha".
            var items = ExecuteQuery("{ \"listCollections\" : 1 }").Rows.Cast<DataRow>().OrderBy(r => Str(r, "name"), StringComparer.Ordinal).Select(r => {
                string name = Str(r, "name");
                var c = old.FirstOrDefault(o => o.Name == name) ?? new CollectionData(name, this) { Image = Resources.Collection, Catalog = CurrentDatabaseName, ParentData = CurrentDatabase };
                // The checks run in order: the "system." prefix wins, then the GridFS suffixes,
                // then the view type from listCollections. For example, "fs.files" counts as
                // GridFS even if listed as a view.
                c.CollectionType = name.StartsWith("system.") ? CollectionType.System : name.EndsWith(".files") || name.EndsWith(".chunks") ? CollectionType.GridFS
                    : Str(r, "type") == "view" ? CollectionType.View : CollectionType.Collection;
                c.Properties = new DbProperties(r);
                // collStats runs only for non-views. A view keeps a count of 0, or the value an
                // earlier listing gave it, and keeps the listCollections properties.
                if (c.CollectionType != CollectionType.View)
                {
                    var stats = ExecuteQuery(new BsonDocument("collStats", name).ToJson()).Rows[0];
                    c.CountAsNumber = Convert.ToInt64(stats["count"]);
                    // A DbTable is built only to turn the byte count into its DataSize text.
                    c.StorageSize = new DbTable { Size = Convert.ToInt64(stats["storageSize"]) }.DataSize;
                    c.Properties = new DbProperties(stats);
                }
                // Added once per object, so a reused object keeps a single Indexes node.
                if (c.SubItems.Count == 0) c.SubItems.Add(new DbObjectCategory("Indexes", DbObjectType.Index, Resources.indexes16));
                return (DbObject)c;
            }).ToList();
            // Cleared only after every query succeeded, because items is fully built first. A
            // failing collStats therefore leaves the previous list in place.
            list.Clear();
            list.AddRange(items);
        }

        // Field paths of the collection's first 100 documents, nested documents' fields included.
        public List<string> GetFields(string collection)
        {
            // Samples only 100 documents in the server's order, so fields that appear only in
            // later documents are not listed. Distinct keeps first-seen order.
            return Collection(collection).Find(FilterDefinition<BsonDocument>.Empty).Limit(100).ToList().SelectMany(d => Paths(d, "")).Distinct().ToList();
        }

        private static IEnumerable<string> Paths(BsonDocument d, string prefix)
        {
            return d.SelectMany(e => {
                var x = e.Value as BsonDocument;
                // Each field yields its own path and then, for a subdocument, its nested paths.
                // For example, {a:{b:1}} gives "a" and "a.b". Arrays are not descended into.
                return new[] { prefix + e.Name }.Concat(x != null ? Paths(x, prefix + e.Name + ".") : Enumerable.Empty<string>());
            });
        }

        // A JSON command's whole reply, its cursor's documents all in its firstBatch.
        public BsonDocument RunCommand(string json)
        {
            // Run hands over the connection. Going through MongoCommand.Reply drains the cursor
            // just as a query does.
            return Run(c => { using (var cmd = (MongoCommand)c.CreateCommand()) { cmd.CommandText = json; return cmd.Reply(); } });
        }

        #region Indexes
        public void CreateIndex(string collection, IEnumerable<string> fields, bool descending, bool unique, string name)
        {
            // Every field gets the same direction: 1 for ascending, -1 for descending.
            var keys = new BsonDocument(fields.Select(f => new BsonElement(f, descending ? -1 : 1)));
            if (keys.ElementCount == 0) throw new ArgumentException("Choose the fields of the index.");
            Collection(collection).Indexes.CreateOne(new CreateIndexModel<BsonDocument>(keys,
                new CreateIndexOptions { Unique = unique ? true : (bool?)null, Name = string.IsNullOrWhiteSpace(name) ? null : name.Trim() }));
        }

        public void DropIndex(string collection, string name)
        {
            Collection(collection).Indexes.DropOne(name);
        }

        public string DropAllIndexes(CollectionData collection)
        {
            // index "*" drops every index except _id. nIndexesWas counts _id too, so 4 beforehand
            // reports "Dropped 3".
            var r = Db.RunCommand<BsonDocument>(new BsonDocument { { "dropIndexes", collection.Name }, { "index", "*" } });
            return "Dropped " + (r["nIndexesWas"].ToInt32() - 1) + " index(es) of '" + collection.Name + "'; the _id index stays.";
        }

        public string ReIndex(CollectionData collection)
        {
            var r = Db.RunCommand<BsonDocument>(new BsonDocument("reIndex", collection.Name));
            return "Rebuilt " + r["nIndexes"] + " index(es) of '" + collection.Name + "'.";
        }
        #endregion

        #region Data
        public override string GetSelectCmd(string name, DbObject obj)
        {
            // An unfiltered find on the named collection, for example { "find" : "orders" }.
            return new BsonDocument("find", name).ToJson();
        }

        // A page in _id order unless the command sorts, so that the pages hold each document once.
        protected override string PageSql(string sql, int offset, int limit)
        {
            var c = BsonDocument.Parse(sql);
            if (!c.Contains("sort")) c["sort"] = new BsonDocument("_id", 1);
            // Any skip or limit already in the command is overwritten. For example, offset 200
            // with limit 100 gives skip 200, limit 100, plus a sort on _id if none is set.
            c["skip"] = offset;
            c["limit"] = limit;
            return c.ToJson();
        }

        public override long CountData(string sql)
        {
            var c = BsonDocument.Parse(sql);
            // Only the find's collection and filter are used; skip, limit and sort are dropped so
            // the total covers every match. A missing filter counts the whole collection.
            return Convert.ToInt64(ExecuteScalar(new BsonDocument { { "count", c["find"] }, { "query", c.GetValue("filter", new BsonDocument()) } }.ToJson()));
        }

        // New rows are inserted, deleted rows deleted, and changed fields set (or unset when cleared), by the row's _id.
        public override int UpdateData(Guid id, DataTable data)
        {
            // GetChanges is null when nothing changed, so 0 is returned without a server call.
            var changes = data.GetChanges();
            if (changes == null) return 0;
            // results holds, per query id, the object whose Name is the edited collection.
            var coll = Collection(results[id].Name);
            var cols = changes.Columns.Cast<DataColumn>().ToList();
            int n = 0;
            foreach (DataRow row in changes.Rows)
            {
                if (row.RowState == DataRowState.Added)
                {
                    // A new row stores only its non-null cells, so cleared fields are left out of
                    // the document.
                    coll.InsertOne(new BsonDocument(cols.Where(c => row[c] != DBNull.Value).Select(c => new BsonElement(c.ColumnName, Bson(row[c])))));
                    n++;
                    continue;
                }
                // Keyed by the original _id, so deleted rows and rows whose _id was edited still
                // find their document.
                var key = Builders<BsonDocument>.Filter.Eq("_id", Bson(row["_id", DataRowVersion.Original]));
                if (row.RowState == DataRowState.Deleted)
                {
                    // Counts a deletion only when the server matched the _id.
                    n += (int)coll.DeleteOne(key).DeletedCount;
                    continue;
                }
                // Writes only the columns whose value differs from the original. A cell set to
                // DBNull unsets the field rather than storing null.
                var sets = cols.Where(c => !Equals(row[c, DataRowVersion.Original], row[c]))
                    .Select(c => row[c] == DBNull.Value ? Builders<BsonDocument>.Update.Unset(c.ColumnName) : Builders<BsonDocument>.Update.Set(c.ColumnName, Bson(row[c]))).ToList();
                // Counted by matches, so a found document counts even if the server changed
                // nothing.
                if (sets.Count > 0) n += (int)coll.UpdateOne(key, Builders<BsonDocument>.Update.Combine(sets)).MatchedCount;
            }
            // Accepted only after every row was written. If a write throws, no change is accepted,
            // even for rows already written.
            data.AcceptChanges();
            return n;
        }

        private static BsonValue Bson(object v)
        {
            // BSON cell values such as ids, documents and arrays pass through as they are. DBNull
            // becomes BSON null, and other .NET values go through BsonValue.Create.
            return v as BsonValue ?? BsonValue.Create(v == DBNull.Value ? null : v);
        }
        #endregion
    }
}
