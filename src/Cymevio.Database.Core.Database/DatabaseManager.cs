/*
 * Runs database commands through the provider and turns any exception into an error dialog and a
 * false result, so callers get true only when the command finished without throwing.
 */
using System;
using Cymevio.Database.Provider;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Core.Database
{
    // Database operations run through the provider; failures are reported through ims.
    public class DatabaseManager
    {
        private readonly DatabaseProvider provider;
        private readonly IMessageService ims;

        public DatabaseManager(DatabaseProvider provider, IMessageService ims)
        {
            this.provider = provider;
            this.ims = ims;
        }

        public bool CreateDatabase(string name)
        {
            // The name goes through provider.Quote before it is joined into the statement text.
            return Run("CREATE DATABASE " + provider.Quote(name));
        }

        public bool DropDatabase(string name)
        {
            return Run(() => provider.DropDatabase(name));
        }

        private bool Run(string sql)
        {
            return Run(() => provider.ExecuteCommand(sql));
        }

        /// <summary>
        /// Every public operation ends here, and the catch covers every Exception type.
        /// </summary>
        private bool Run(Action action)
        {
            try
            {
                action();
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
