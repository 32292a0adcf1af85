using Cymevio.Database.Provider;
using Cymevio.Framework.Services;

namespace Cymevio.Database.Core.Database
{
    public class DatabaseManager
    {
        private readonly DatabaseProvider provider;
        private readonly IMessageService ims;

        public DatabaseManager(DatabaseProvider provider, IMessageService ims)
        {
            this.provider = provider;
            this.ims = ims;
        }
    }
}
