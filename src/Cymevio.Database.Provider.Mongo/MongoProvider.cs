using System;
using System.Data.Common;
using Cymevio.Database.Provider.Mongo.Data;

namespace Cymevio.Database.Provider.Mongo
{
    // MongoDB is the subject of a later issue; until then each member that needs the server says so.
    public class MongoProvider : DatabaseProvider
    {
        private const string NotYet = "MongoDB connections are not available in this version of Database Manager.";

        public MongoProvider() { ProviderType = ProviderType.MongoDb; }

        protected override DbConnection CreateConnection(string connectionString) => throw new NotSupportedException(NotYet);
        public string DropAllIndexes(CollectionData collection) => throw new NotSupportedException(NotYet);
        public string ReIndex(CollectionData collection) => throw new NotSupportedException(NotYet);
    }
}
