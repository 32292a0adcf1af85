/*
 * Checks that the program starts up. The main frame is built with its project and server panels.
 * Opening the default project names it "Default" and puts its node, with a Connections child, at
 * the top of the project tree.
 */
using System.Linq;
using System.Windows.Forms;
using Cymevio.Database.Main;
using Cymevio.Database.Main.Logic;
using Xunit;

namespace DatabaseManager.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartCreatesMainFrameWithDefaultProjectNode()
        {
            MainFrame frame = Program.CreateMainFrame(new string[0]);
            try
            {
                Assert.NotNull(frame.projectControl);
                Assert.NotNull(frame.serverControl);
                var tree = TestUtil.Find<DevComponents.AdvTree.AdvTree>(frame.projectControl).First();
                frame.OpenProject(null);
                Assert.Equal("Default", ProjectManager.CurrentProject.ProjectName);
                var projectNode = tree.Nodes[0];
                Assert.Contains("Default", projectNode.Text);
                Assert.Equal("Connections", projectNode.Nodes[0].Name);
                // The module initializer in TestUtil points XDG_CONFIG_HOME at a new temp folder,
                // so application data lands under the temp path.
                Assert.StartsWith(System.IO.Path.GetTempPath(), ConfigManager.ApplicationDataFolder);
            }
            finally
            {
                Program.CloseSplashScreen();
                frame.Dispose();
            }
        }
    }
}
