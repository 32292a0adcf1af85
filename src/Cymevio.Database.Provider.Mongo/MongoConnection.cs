/*
 * Adapts MongoDB.Driver to ADO.NET. MongoConnection keeps a MongoClient, created lazily, together
 * with the name of the current database, and MongoCommand runs its CommandText as a JSON database
 * command against that database. Open must run before Client or Db is read, because Client throws
 * until a client exists. Reply drains a cursor with getMore inside one session, Table flattens the
 * reply's documents into a DataTable of object columns, and Value turns each BSON value into a
 * cell. Documents and arrays in cells are wrapped so that their text is JSON, and a serialization
 * provider registered once in the static constructor makes them serialize as plain BSON.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;
using MongoDB.Driver;

namespace Cymevio.Database.Provider.Mongo
{
    // The provider base's ADO.NET connection for MongoDB: a command's text is a JSON database command run on the current database.
    public class MongoConnection : DbConnection
    {
        /// <summary>
        /// Created by the first Open and kept across Close. Only Dispose sets it back to null.
        /// </summary>
        private MongoClient client;
        /// <summary>
        /// version stays empty until an Open reads it from buildInfo. Open queries it again only
        /// while it is still empty.
        /// </summary>
        private string database, version = "";
        private ConnectionState state;

        public MongoConnection(string connectionString)
        {
            ConnectionString = connectionString;
            // Uses the database in the connection string's path, for example shop, else "test".
            database = MongoUrl.Create(connectionString).DatabaseName ?? "test";
        }

        public override string ConnectionString { get; set; }
        public override string Database
        {
            get { return database; }
        }
        public override string DataSource
        {
            // Lists every server of the connection string, joined by commas. The string is parsed
            // on each read, so no open connection is needed.
            get { return string.Join(",", MongoUrl.Create(ConnectionString).Servers); }
        }
        public override string ServerVersion
        {
            get { return version; }
        }
        public override ConnectionState State
        {
            get { return state; }
        }
        public MongoClient Client
        {
            get
            {
                // Throws until Open has made a client, and throws again after Dispose has cleared
                // it.
                if (client == null) throw new InvalidOperationException("The connection is not open.");
                return client;
            }
        }
        public IMongoDatabase Db
        {
            // Resolved on each read, so a ChangeDatabase applies to the next command without
            // reopening.
            get { return Client.GetDatabase(database); }
        }

        public override void ChangeDatabase(string databaseName)
        {
            // Only the stored name changes here; no server call is made.
            database = databaseName;
        }

        public override void Open()
        {
            // Reuses the client of an earlier Open, so Close followed by Open keeps one client.
            client = client ?? new MongoClient(ConnectionString);
            // buildInfo runs on the current database. If it throws, state is left as it was.
            if (version.Length == 0) version = Db.RunCommand<BsonDocument>(new BsonDocument("buildInfo", 1))["version"].AsString;
            state = ConnectionState.Open;
        }

        public override void Close()
        {
            state = ConnectionState.Closed;
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new NotSupportedException("MongoDB commands run without transactions here.");
        }
        protected override DbCommand CreateDbCommand()
        {
            return new MongoCommand { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the client's cluster through the driver's registry, which closes its
            // connections. A later Open then builds a new client.
            if (client != null) ClusterRegistry.Instance.UnregisterAndDisposeCluster(client.Cluster);
            client = null;
            state = ConnectionState.Closed;
            base.Dispose(disposing);
        }
    }

    // Runs its text as a database command. Its rows: the documents of the reply's cursor (all batches), else of the
    // reply's first array of documents (e.g. listDatabases), else the reply itself; one column per top-level field.
    public class MongoCommand : DbCommand
    {
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection
        {
            get { throw new NotSupportedException("MongoDB commands take no parameters."); }
        }
        protected override DbParameter CreateDbParameter()
        {
            throw new NotSupportedException("MongoDB commands take no parameters.");
        }
        public override void Cancel() { }
        public override void Prepare() { }

        public override int ExecuteNonQuery()
        {
            // Runs the text once, without a session or cursor draining. Write commands such as
            // insert, update and delete report their count in n, which is returned; any other
            // reply gives -1.
            var r = ((MongoConnection)Connection).Db.RunCommand<BsonDocument>(CommandText);
            return r.Contains("n") ? r["n"].ToInt32() : -1;
        }

        public override object ExecuteScalar()
        {
            var t = Table();
            // Returns the first field of the first document, or null for an empty result. Columns
            // follow the order in which fields first appear.
            return t.Rows.Count > 0 && t.Columns.Count > 0 ? t.Rows[0][0] : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // The whole reply is held in memory before the reader is made.
            return Table().CreateDataReader();
        }

        public DataTable Table()
        {
            var res = Reply();
            // Reply has already merged every batch into firstBatch, so only that array is read.
            var c = res.GetValue("cursor", null) as BsonDocument;
            if (c == null)
            {
                // Takes the first top-level array that is non-empty and holds only documents. An
                // empty array is skipped, so a reply that lists nothing becomes one row of the
                // reply itself.
                var array = res.Values.OfType<BsonArray>().FirstOrDefault(a => a.Count > 0 && a.All(x => x.IsBsonDocument));
                return ToTable(array == null ? new[] { res } : array.Cast<BsonDocument>());
            }
            return ToTable(c["firstBatch"].AsBsonArray.Cast<BsonDocument>());
        }

        // The command's whole reply; a cursor's later batches are added to its firstBatch.
        public BsonDocument Reply()
        {
            var conn = (MongoConnection)Connection;
            var db = conn.Db;
            // A cursor belongs to the session that opened it.
            using (var session = conn.Client.StartSession())
            {
                var res = db.RunCommand<BsonDocument>(session, CommandText);
                var c = res.GetValue("cursor", null) as BsonDocument;
                if (c == null) return res;
                var rows = c["firstBatch"].AsBsonArray;
                // getMore wants the collection name without the database. Cutting at the first dot
                // keeps later dots, so "shop.fs.files" gives "fs.files".
                string ns = c["ns"].AsString, coll = ns.Substring(ns.IndexOf('.') + 1);
                // A cursor id of 0 means no more batches. Each getMore reply's id is written back
                // into c, which ends the loop once it reaches 0 and leaves the returned reply
                // showing id 0.
                for (long id = c["id"].ToInt64(); id != 0; id = c["id"].ToInt64())
                {
                    var next = db.RunCommand<BsonDocument>(session, new BsonDocument { { "getMore", id }, { "collection", coll } })["cursor"].AsBsonDocument;
                    // Appends in place to the reply's firstBatch array, the array that Table
                    // reads.
                    rows.AddRange(next["nextBatch"].AsBsonArray);
                    c["id"] = next["id"];
                }
                return res;
            }
        }

        public static DataTable ToTable(IEnumerable<BsonDocument> docs)
        {
            // Listed once because the documents are walked twice, first for columns and then for
            // rows.
            var list = docs.ToList();
            var t = new DataTable();
            // Columns are the union of top-level field names, typed object. For example, {a:1}
            // then {b:2,a:3} gives columns a and b, and the first row's b stays DBNull.
            foreach (var e in list.SelectMany(d => d))
                if (!t.Columns.Contains(e.Name)) t.Columns.Add(e.Name, typeof(object));
            foreach (var d in list)
            {
                var row = t.NewRow();
                foreach (var e in d) row[e.Name] = Value(e.Value);
                t.Rows.Add(row);
            }
            return t;
        }

        // Plain values as .NET values; documents and arrays stay BSON (the tree view opens them), other BSON types become their text.
        public static object Value(BsonValue v)
        {
            switch (v.BsonType)
            {
                case BsonType.Null: case BsonType.Undefined: return DBNull.Value;
                case BsonType.Int32: return v.AsInt32;
                case BsonType.Int64: return v.AsInt64;
                case BsonType.Double: return v.AsDouble;
                case BsonType.String: return v.AsString;
                case BsonType.Boolean: return v.AsBoolean;
                case BsonType.ObjectId: return v.AsObjectId;
                // Gives a DateTime of Kind Utc.
                case BsonType.DateTime: return v.ToUniversalTime();
                case BsonType.Document: return new JsonDocument(v.AsBsonDocument);
                case BsonType.Array: return new JsonArray(v.AsBsonArray);
                // Other types, such as Decimal128, binary, timestamps and regexes, land here, so
                // those cells hold strings.
                default: return v.ToString();
            }
        }

        // A document or array in a cell: Convert.ToString gives its JSON text as ToString does, and it serializes as a plain one.
        private class JsonDocument : BsonDocument
        {
            public JsonDocument(BsonDocument d) : base((IEnumerable<BsonElement>)d) { }
            protected override string IConvertibleToStringImplementation(IFormatProvider provider)
            {
                return ToString();
            }
        }

        private class JsonArray : BsonArray
        {
            public JsonArray(BsonArray a) : base(a) { }
            protected override string IConvertibleToStringImplementation(IFormatProvider provider)
            {
                return ToString();
            }
        }

        /// <summary>
        /// Converts a wrapper with plain and writes the result as an ordinary BsonValue, so the
        /// wrapper type never reaches the output.
        /// </summary>
        private class PlainSerializer<T> : SerializerBase<T> where T : BsonValue
        {
            private readonly Func<T, BsonValue> plain;
            public PlainSerializer(Func<T, BsonValue> plain) { this.plain = plain; }
            public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, T value)
            {
                BsonValueSerializer.Instance.Serialize(context, plain(value));
            }
        }

        private class PlainSerializers : IBsonSerializationProvider
        {
            public IBsonSerializer GetSerializer(Type type)
            {
                // Returns null for every other type, so the driver falls back to its other
                // serialization providers.
                return type == typeof(JsonDocument) ? new PlainSerializer<JsonDocument>(d => new BsonDocument((IEnumerable<BsonElement>)d))
                    : type == typeof(JsonArray) ? new PlainSerializer<JsonArray>(a => new BsonArray(a)) : (IBsonSerializer)null;
            }
        }

        static MongoCommand()
        {
            // Runs once before MongoCommand is first used. From then on, any lookup of a
            // serializer for JsonDocument or JsonArray gets the plain one.
            BsonSerializer.RegisterSerializationProvider(new PlainSerializers());
        }
    }
}
