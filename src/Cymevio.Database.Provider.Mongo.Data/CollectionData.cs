/*
 * Describes one MongoDB collection as a DbObject. It holds the collection's kind, its document
 * count as a number and as grouped text, its storage size text, and the provider that listed it.
 */
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Provider.Mongo.Data
{
    public enum CollectionType { Collection, System, GridFS, View }

    public class CollectionData : DbObject
    {
        public CollectionData(string name, DatabaseProvider provider)
        {
            Name = name;
            DbObjectType = DbObjectType.Collection;
            Provider = provider;
        }
        public DatabaseProvider Provider { get; }
        public CollectionType CollectionType { get; set; }
        public long CountAsNumber { get; set; }
        public string Count
        {
            // N0 groups thousands with no decimals in the current culture. For example, 1234567
            // gives 1,234,567 under en-US.
            get { return CountAsNumber.ToString("N0"); }
        }
        public string StorageSize { get; set; } = "";
        public bool IsSystemCollection
        {
            // A "system." name prefix marks a system collection even before CollectionType is set.
            // A null Name counts as empty.
            get { return CollectionType == CollectionType.System || (Name ?? "").StartsWith("system."); }
        }
    }
}
