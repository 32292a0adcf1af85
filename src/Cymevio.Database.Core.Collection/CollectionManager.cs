/*
 * Drops or creates a named collection by sending one command document to the provider. A failure
 * shows the error dialog and returns false instead of throwing.
 */
using System;
using Cymevio.Database.Provider;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Core.Collection
{
    // MongoDB collection operations, sent to the provider as JSON database commands ({ "drop" : name }).
    public class CollectionManager
    {
        private readonly DatabaseProvider provider;
        private readonly IMessageService ims;

        public CollectionManager(DatabaseProvider provider, IMessageService ims)
        {
            this.provider = provider;
            this.ims = ims;
        }

        public bool DropDbObject(string name)
        {
            return Run("drop", name);
        }

        public bool CreateCollection(string name)
        {
            return Run("create", name);
        }

        private bool Run(string command, string name)
        {
            try
            {
                // Escapes backslashes before quotes so the name stays one JSON string: a"b is sent
                // as "a\"b".
                provider.ExecuteCommand("{ \"" + command + "\" : \"" + name.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\" }");
                return true;
            }
            catch (Exception ex)
            {
                ims.ShowErrorDialog(ex);
                return false;
            }
        }
    }
}
