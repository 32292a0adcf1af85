using System;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Core.Database.Table
{
    // Table operations run through the provider; failures are reported through ims.
    public class TableManager
    {
        private readonly DatabaseProvider provider;
        private readonly IMessageService ims;

        public TableManager(DatabaseProvider provider, IMessageService ims)
        {
            this.provider = provider;
            this.ims = ims;
        }

        public bool DropDbObject(DbTable table)
        {
            return table != null && Run("DROP TABLE " + provider.Quote(table.Name));
        }

        public void DeleteData(DbTable table)
        {
            Run("DELETE FROM " + provider.Quote(table.Name));
        }

        private bool Run(string sql)
        {
            try
            {
                provider.ExecuteCommand(sql);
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
