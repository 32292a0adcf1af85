using System.Windows.Forms;
using Cymevio.Common.Framework.Controls;
using Cymevio.Database.Main;
using Cymevio.Database.Provider;

namespace Cymevio.Database.Logic.Win
{
    // ER diagram tab, saved as .erd in the project "Diagrams" folder.
    public class EntityDesigner : BaseWorkControl
    {
        protected readonly Panel canvas;

        public EntityDesigner()
        {
            canvas = AddChild(new Panel { AutoScroll = true });
        }

        public void AddItems(DatabaseProvider provider, ApplicationManager app)
        {
            this.provider = provider;
            ims = app;
            iapp = app;
        }
    }
}
