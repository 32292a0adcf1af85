/*
 * Drives the main window's project features the way a user would, by invoking its private handlers
 * through reflection and scripting answers to the modal dialogs they open. ProjectTestUtil builds
 * a frame, gives it a fresh temporary directory and opens the default project. Tests then select
 * tree nodes, call handlers and feed dialogs through Answer, which runs on Application.Idle while
 * the handler's dialog loop is active. Results are checked on the static
 * ProjectManager.CurrentProject, the project tree's root text, the status label and the files on
 * disk. Program.Connection is static too, so the tests that change it restore it in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cymevio.Database.Main;
using Cymevio.Database.Main.Controls;
using Cymevio.Database.Main.Data.Project;
using Cymevio.Database.Main.Data.Project.SQL;
using Cymevio.Database.Main.Logic;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.SQLite;
using Cymevio.Framework.Data;
using DevComponents.AdvTree;
using Xunit;

namespace DatabaseManager.Tests
{
    // The program started with its default project, and the ways a test reaches its dialogs and handlers.
    sealed class ProjectTestUtil : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the frame exists before the
        /// splash screen is closed and a project is opened into it.
        /// </summary>
        public readonly MainFrame Frame = Program.CreateMainFrame(new string[0]);
        /// <summary>
        /// A GUID in "N" format has no hyphens and differs per instance, so projects saved by one
        /// test never collide with another's in the shared temp folder.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "p3-" + Guid.NewGuid().ToString("N"));

        public ProjectTestUtil()
        {
            Program.CloseSplashScreen();
            Directory.CreateDirectory(Dir);
            // A null path opens the default project; the first assertion in
            // NewProjectFromApplicationMenu expects its name to be "Default".
            Frame.OpenProject(null);
        }

        /// <summary>
        /// Root is the first top-level node of the first AdvTree in the project control. Tests read
        /// its text as "Project: name", with a trailing "*" while there are unsaved changes.
        /// </summary>
        public AdvTree Tree => TestUtil.Find<AdvTree>(Frame.projectControl).First();
        public Node Root => Tree.Nodes[0];
        public static ProjectData Current => ProjectManager.CurrentProject;
        /// <summary>
        /// Reads the private lbProject label. Tests expect it to show the project path after an
        /// open or Save As, and to end with "*" after an edit.
        /// </summary>
        public string Status => ((DevComponents.DotNetBar.LabelItem)Field(Frame, "lbProject")).Text;
        public string Path_(string name) => Path.Combine(Dir, name);

        /// <summary>
        /// Only non-public instance fields declared on the runtime type are found. A wrong name
        /// makes GetField return null, so GetValue then throws a NullReferenceException.
        /// </summary>
        public static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        // Runs a click handler (or any private handler) as the program's wiring would.
        public static void Click(object target, string handler, object sender = null, EventArgs e = null) =>
            target.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new[] { sender, e ?? EventArgs.Empty });

        /// <summary>
        /// Tests set the selection before invoking a menu handler, the way a user picks a node
        /// before using its context menu.
        /// </summary>
        public void Select(Node n) => Tree.SelectedNode = n;

        // Answers the modal forms the call opens, in order; a form that comes back on top is answered again. Extra forms are closed.
        public static List<string> Answer(Action call, params Action<Form>[] answers)
        {
            var seen = new List<string>();
            Form last = null;
            // i indexes answers in the order forms reach the top. Once they run out, any further
            // form is closed without input.
            int i = 0;
            EventHandler idle = (s, e) =>
            {
                // OpenForms keeps forms in opening order, so the last visible modal one is the
                // dialog currently on top. The result is null when no dialog is showing.
                var top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (top == null || top == last) return;
                last = top;
                // Captions are recorded even for forms closed for lack of an answer, so tests can
                // assert on every dialog that appeared and on their order.
                seen.Add(top.Text);
                if (i < answers.Length) answers[i++](top); else top.Close();
            };
            // Idle fires only while a message loop runs, such as the one inside ShowDialog. A call
            // that opens no dialog may never trigger the handler and then returns an empty list.
            Application.Idle += idle;
            // Removing the handler in finally keeps a throwing call from leaving it attached for
            // later code on the same thread.
            try { call(); } finally { Application.Idle -= idle; }
            return seen;
        }

        /// <summary>
        /// Matches the button text exactly. First throws if no button on the form has that text.
        /// </summary>
        public static Action<Form> Press(string text) => f => TestUtil.Find<Button>(f).First(b => b.Text == text).PerformClick();

        // Types a path into a file dialog and accepts it.
        public static Action<Form> Pick(string path, string button) => f => { TestUtil.Find<ComboBox>(f).Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = path; Press(button)(f); };

        public static Action<Form> Fill(string ok, params string[] texts) => f =>
        {
            var boxes = TestUtil.Find<TextBox>(f).ToList();
            for (int i = 0; i < texts.Length; i++) if (texts[i] != null) boxes[i].Text = texts[i];
            Press(ok)(f);
        };

        /// <summary>
        /// Installs a new project, named after name, directly as the current one, adds items at top
        /// level and saves it through the frame. SaveProject("A") writes Dir/A.dmproj and returns
        /// that path for later opens.
        /// </summary>
        public string SaveProject(string name, params BaseProjectItem[] items)
        {
            string path = Path_(name + ".dmproj");
            ProjectManager.CurrentProject = new ProjectData { ProjectName = name, ProjectFullPath = path };
            ProjectManager.CurrentProject.SubItems.AddRange(items);
            Frame.SaveProject();
            return path;
        }

        public void Dispose()
        {
            Program.CloseSplashScreen();
            Frame.Dispose();
        }
    }

    public class ProjectTests
    {
        /// <summary>
        /// Searches only direct children and matches by prefix. It returns null when nothing
        /// matches, which the tests use for Assert.Null and Assert.NotNull checks.
        /// </summary>
        static Node Child(Node n, string text) => n.Nodes.Cast<Node>().FirstOrDefault(c => c.Text.StartsWith(text));

        [Fact]
        public void NewProjectFromApplicationMenu()
        {
            using var t = new ProjectTestUtil();
            string file = t.Path_("Alpha.dmproj");
            // Cancelling the first dialog must leave the default project in place.
            ProjectTestUtil.Answer(() => ProjectTestUtil.Click(t.Frame, "btnNewProject_Click_1"), ProjectTestUtil.Press("Cancel"));
            Assert.Equal("Default", ProjectTestUtil.Current.ProjectName);
            // The scripted answers are an empty name, then OK on the next form, then a valid name
            // and path. The seen list shows that all three forms carry the caption "New Project".
            var seen = ProjectTestUtil.Answer(() => ProjectTestUtil.Click(t.Frame, "btnNewProject_Click_1"),
                ProjectTestUtil.Fill("OK", ""), ProjectTestUtil.Press("OK"), ProjectTestUtil.Fill("OK", "Alpha", file));
            Assert.Equal(new[] { "New Project", "New Project", "New Project" }, seen);
            Assert.Equal("Alpha", ProjectTestUtil.Current.ProjectName);
            Assert.Equal(file, ProjectTestUtil.Current.ProjectFullPath);
            Assert.True(File.Exists(file));
            // StartsWith allows any suffix after the name, such as the changed marker.
            Assert.StartsWith("Project: Alpha", t.Root.Text);
        }

        [Fact]
        public void EditProjectRenamesAndMarksChanged()
        {
            using var t = new ProjectTestUtil();
            // After a rename through the edit dialog, the root text and the status label must both
            // show the unsaved marker until the next save.
            ProjectTestUtil.Answer(() => ProjectTestUtil.Click(t.Frame.projectControl, "btnEditProject_Click"), ProjectTestUtil.Fill("OK", "Renamed"));
            Assert.Equal("Renamed", ProjectTestUtil.Current.ProjectName);
            Assert.Equal("Project: Renamed*", t.Root.Text);
            Assert.True(ProjectTestUtil.Current.IsChanged);
            Assert.EndsWith("*", t.Status);
        }

        [Fact]
        public void OpenProjectShowsWhatWasSaved()
        {
            using var t = new ProjectTestUtil();
            // The assertion below compares every field as one tuple, so each of these values must
            // survive the save and reopen.
            var cd = new ConnectionData { ConnectionName = "Maria", ProviderType = ProviderType.MariaDb, ConnectionString = "Server=127.0.0.1;Database=dmtest", DefaultDatabase = "dmtest", HostName = "127.0.0.1" };
            var folder = new FolderData { FolderName = "Scripts" };
            folder.SubItems.Add(new SQLFileData { FileName = "a.sql", FullPath = "/x/a.sql" });
            folder.SubItems.Add(new FolderData { FolderName = "Inner" });
            // The saved structure holds a folder with a file and a nested folder, a top-level file
            // and a connection. This covers nesting, ordering and connections in one round trip.
            string path = t.SaveProject("Saved", folder, new SQLFileData { FileName = "top.sql", FullPath = "/x/top.sql" }, cd);
            // Switching back to the default project means the open handler below must load "Saved"
            // from disk.
            t.Frame.OpenProject(null);

            ProjectTestUtil.Answer(() => ProjectTestUtil.Click(t.Frame.projectControl, "btnOpenProject_Click"), ProjectTestUtil.Pick(path, "Open"));
            var p = ProjectTestUtil.Current;
            Assert.Equal("Saved", p.ProjectName);
            Assert.Equal(path, t.Status);
            var c = Assert.Single(p.Connections);
            Assert.Equal((cd.ConnectionName, cd.ProviderType, cd.ConnectionString, cd.DefaultDatabase, cd.HostName), (c.ConnectionName, c.ProviderType, c.ConnectionString, c.DefaultDatabase, c.HostName));
            // The connection is expected under a "Connections" node, named by its ConnectionName.
            // Folder children keep their saved order, and each node's Tag holds its data object.
            Assert.Equal("Maria", Child(t.Root, "Connections").Nodes[0].Text);
            var scripts = Child(t.Root, "Scripts");
            Assert.Equal(new[] { "a.sql", "Inner" }, scripts.Nodes.Cast<Node>().Select(n => n.Text));
            Assert.Equal("/x/a.sql", ((SQLFileData)scripts.Nodes[0].Tag).FullPath);
            Assert.NotNull(Child(t.Root, "top.sql"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FileThatIsNotAProjectIsRefused(bool zip)
        {
            using var t = new ProjectTestUtil();
            string path = t.Path_("bad.dmproj");
            // One case writes a real zip archive with an unrelated entry and the other writes
            // plain text. Both must be refused.
            if (zip) using (var z = new Ionic.Zip.ZipFile(path)) { z.AddEntry("notes", "x"); z.Save(); }
            else File.WriteAllText(path, "not a project");
            // ok starts true so the assertion proves OpenProject itself returned false.
            bool ok = true;
            var seen = ProjectTestUtil.Answer(() => ok = t.Frame.OpenProject(path), ProjectTestUtil.Press("Close"));
            Assert.False(ok);
            Assert.Equal(new[] { "Error" }, seen);
            // After the refusal the current project has an empty name and no items, rather than
            // the default project opened earlier.
            Assert.Equal("", ProjectTestUtil.Current.ProjectName);
            Assert.Empty(ProjectTestUtil.Current.SubItems);
        }

        [Fact]
        public void MissingFileOffersRecentProjects()
        {
            using var t = new ProjectTestUtil();
            string path = t.SaveProject("Known");
            // Opening the saved project puts it in the recent list. Reopening the default project
            // afterwards makes the later recovery observable.
            t.Frame.OpenProject(path);
            t.Frame.OpenProject(null);
            // The missing file brings an "Error" form, closed first. Then a "Select Project" form
            // lists recent paths, and choosing the known path and pressing OK opens it.
            var seen = ProjectTestUtil.Answer(() => t.Frame.OpenProject(t.Path_("gone.dmproj")), ProjectTestUtil.Press("Close"),
                f => { TestUtil.Find<ListBox>(f).First().SelectedItem = path; ProjectTestUtil.Press("OK")(f); });
            Assert.Equal(new[] { "Error", "Select Project" }, seen);
            Assert.Equal(path, ProjectTestUtil.Current.ProjectFullPath);
            Assert.Equal("Known", ProjectTestUtil.Current.ProjectName);
        }

        [Fact]
        public void SaveAndSaveAs()
        {
            using var t = new ProjectTestUtil();
            t.Select(t.Root);
            // Adding a folder under the root marks the project changed, which shows as "*" on the
            // root text.
            ProjectTestUtil.Click(t.Frame.projectControl, "addFolderToolStripMenuItem_Click");
            Assert.EndsWith("*", t.Root.Text);
            // Saving writes the default project file with NewFolder1 and clears both the marker
            // and IsChanged.
            ProjectTestUtil.Click(t.Frame.projectControl, "btnSaveProject_Click");
            Assert.False(t.Root.Text.EndsWith("*"));
            Assert.False(ProjectTestUtil.Current.IsChanged);
            string copy = t.Path_("copy.dmproj");
            // Save As cancelled saves nothing, and the project stays marked changed.
            t.Select(t.Root);
            ProjectTestUtil.Click(t.Frame.projectControl, "addFolderToolStripMenuItem_Click");
            ProjectTestUtil.Answer(() => ProjectTestUtil.Click(t.Frame, "btnSaveAsProject_Click"), ProjectTestUtil.Press("Cancel"));
            Assert.EndsWith("*", t.Root.Text);
            ProjectTestUtil.Answer(() => ProjectTestUtil.Click(t.Frame, "btnSaveAsProject_Click"), ProjectTestUtil.Pick(copy, "Save"));
            Assert.Equal(copy, t.Status);
            // Both files must contain NewFolder1: the default file from the earlier save, and the
            // copy from Save As.
            Assert.True(t.Frame.OpenProject(ProjectManager.DefaultProjectFile));
            Assert.NotNull(Child(t.Root, "NewFolder1"));
            Assert.True(t.Frame.OpenProject(copy));
            Assert.NotNull(Child(t.Root, "NewFolder1"));
        }

        [Fact]
        public void RecentProjectsNewestFirstAndOnce()
        {
            using var t = new ProjectTestUtil();
            // Opening a, b, then a again should leave a listed once and ahead of b.
            string a = t.SaveProject("A"), b = t.SaveProject("B");
            t.Frame.OpenProject(a);
            t.Frame.OpenProject(b);
            t.Frame.OpenProject(a);
            var gallery = (DevComponents.DotNetBar.GalleryContainer)ProjectTestUtil.Field(t.Frame, "galleryContainerFiles");
            int before = gallery.SubItems.Count;
            // InitRecentFiles adds items after those already in the gallery, so Skip(before)
            // isolates the new ones. The expected texts are numbered from 1, newest first, as in
            // "1 " + a.
            t.Frame.InitRecentFiles();
            var items = gallery.SubItems.Cast<DevComponents.DotNetBar.BaseItem>().Skip(before).ToList();
            Assert.Equal(new[] { "1 " + a, "2 " + b }, items.Take(2).Select(i => i.Text));
            Assert.Equal(1, Program.appSettings.ProjectSettings.RecentFiles.Count(f => f.FilePath == a));
            // The handler opens the project of the gallery item passed as sender; items[1] is b.
            ProjectTestUtil.Click(t.Frame, "miOpenProject_Click", items[1]);
            Assert.Equal("B", ProjectTestUtil.Current.ProjectName);
        }

        [Fact]
        public void UnsavedChangesAskBeforeOpenAndClose()
        {
            using var t = new ProjectTestUtil();
            string other = t.SaveProject("Other");
            t.Frame.OpenProject(null);
            t.Select(t.Root);
            ProjectTestUtil.Click(t.Frame.projectControl, "addFolderToolStripMenuItem_Click");
            // Opening another project with unsaved changes asks first. Cancel keeps the default
            // project and its changes.
            ProjectTestUtil.Answer(() => t.Frame.OpenProject(other), ProjectTestUtil.Press("Cancel"));
            Assert.Equal("Default", ProjectTestUtil.Current.ProjectName);
            Assert.True(ProjectTestUtil.Current.IsChanged);
            var closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
            // Answering Cancel at close must set Cancel on the event args, so the window stays
            // open.
            ProjectTestUtil.Answer(() => ProjectTestUtil.Click(t.Frame, "MainFrame_Closing", t.Frame, closing), ProjectTestUtil.Press("Cancel"));
            Assert.True(closing.Cancel);
            closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
            // The first dialog at close is "Save Project", and Yes saves the changes.
            var seen = ProjectTestUtil.Answer(() => ProjectTestUtil.Click(t.Frame, "MainFrame_Closing", t.Frame, closing), ProjectTestUtil.Press("Yes"));
            Assert.Equal("Save Project", seen[0]);
            bool ok = false;
            // "No" answers a save prompt only if one appears. Finding NewFolder1 after reloading
            // shows the earlier Yes had saved it.
            ProjectTestUtil.Answer(() => ok = t.Frame.OpenProject(ProjectManager.DefaultProjectFile), ProjectTestUtil.Press("No"));
            Assert.True(ok);
            Assert.NotNull(Child(t.Root, "NewFolder1"));
        }

        [Fact]
        public void ConnectionsAddEditViewRemove()
        {
            using var t = new ProjectTestUtil();
            t.Select(t.Root);
            var pc = t.Frame.projectControl;
            ProjectTestUtil.Answer(() => ProjectTestUtil.Click(pc, "addConnectionToolStripMenuItem_Click"), f =>
            {
                var provider = TestUtil.Find<ComboBox>(f).First();
                // Changing the provider from MongoDb to MariaDb runs the dialog's provider-change
                // path before the fields are filled. The assertions below expect Port=3306 even
                // though no text is given for the third box.
                provider.SelectedItem = ProviderType.MongoDb;
                provider.SelectedItem = ProviderType.MariaDb;
                ProjectTestUtil.Fill("OK", "Maria", "127.0.0.1", null, "dmtest", "secret", "dmtest")(f);
            });
            var node = Child(t.Root, "Connections").Nodes[0];
            var cd = (ConnectionData)node.Tag;
            Assert.Equal(("Maria", ProviderType.MariaDb), (cd.ConnectionName, cd.ProviderType));
            Assert.Contains("Server=127.0.0.1;Port=3306", cd.ConnectionString);
            Assert.Contains("Database=dmtest", cd.ConnectionString);
            Assert.Contains(cd, ProjectTestUtil.Current.SubItems);
            t.Select(node);
            // Same checks identity: selecting the node shows the project's own ConnectionData in
            // the property grid, not a copy.
            Assert.Same(cd, ((PropertyGrid)ProjectTestUtil.Field(pc, "propertyGrid")).SelectedObject);
            // Saving here makes the edit below the only change that can set the marker again.
            t.Frame.SaveProject();
            // Only the first two boxes change. The connection string must be rebuilt with the new
            // server.
            ProjectTestUtil.Answer(() => ProjectTestUtil.Click(pc, "editConnectionToolStripMenuItem_Click"), ProjectTestUtil.Fill("OK", "Maria2", "localhost"));
            Assert.Contains("Server=localhost", cd.ConnectionString);
            Assert.Equal("Maria2", node.Text);
            Assert.True(ProjectTestUtil.Current.IsChanged);
            Assert.EndsWith("*", t.Root.Text);
            Assert.Equal(new[] { "Properties" }, ProjectTestUtil.Answer(() => ProjectTestUtil.Click(pc, "viewPropertiesToolStripMenuItem_Click"), ProjectTestUtil.Press("Close")));
            t.Frame.SaveProject();
            // The remove handler acts on the selected connection node, which is still node.
            ProjectTestUtil.Click(pc, "removeConnectionToolStripMenuItem_Click");
            Assert.Empty(Child(t.Root, "Connections").Nodes);
            t.Frame.SaveProject();
            // Reloading from disk proves the removal was saved, not only removed from the tree.
            Assert.True(t.Frame.OpenProject(ProjectManager.DefaultProjectFile));
            Assert.Empty(Child(t.Root, "Connections").Nodes);
            Assert.Empty(ProjectTestUtil.Current.Connections);
        }

        [Fact]
        public void FoldersAndFiles()
        {
            using var t = new ProjectTestUtil();
            var pc = t.Frame.projectControl;
            string sql = t.Path_("q.sql");
            // A real file is needed because the add-file handler takes its path from a file
            // dialog.
            File.WriteAllText(sql, "select 1");
            t.Select(t.Root);
            ProjectTestUtil.Click(pc, "addFolderToolStripMenuItem_Click");
            // Adding a folder selects the new node, so SelectedNode is that folder.
            var f1 = t.Tree.SelectedNode;
            t.Select(t.Root);
            ProjectTestUtil.Click(pc, "addFolderToolStripMenuItem_Click");
            var f2 = t.Tree.SelectedNode;
            f2.Text = "Second";
            t.Select(f1);
            ProjectTestUtil.Answer(() => ProjectTestUtil.Click(pc, "addFileToolStripMenuItem_Click"), ProjectTestUtil.Pick(sql, "Open"));
            var file = f1.Nodes[0];
            Assert.Equal("q.sql", file.Text);
            var bar = ((WorkbenchManager)ProjectTestUtil.Field(t.Frame, "workbenchManager")).mainBar;
            int editors = bar.Items.Count;
            t.Select(file);
            // OnDoubleClick is protected on the node, so it is called through reflection. Opening
            // the file must add one item to the editor bar.
            file.GetType().GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(file, null);
            Assert.Equal(editors + 1, bar.Items.Count);

            // Drag the file from NewFolder1 onto the project node.
            t.Frame.SaveProject();
            // CreateControl creates the handles, so node Bounds are laid out and PointToScreen can
            // convert points.
            t.Frame.projectControl.CreateControl();
            var tv = (TreeView)t.Tree;
            var b = tv.Nodes[0].Bounds;
            ProjectTestUtil.Click(pc, "projectTreeView1_NodeDragStart", file);
            // DragEventArgs carries screen coordinates, so a point 2 pixels inside the root node's
            // top-left corner is converted from tree coordinates.
            var at = tv.PointToScreen(new System.Drawing.Point(b.X + 2, b.Y + 2));
            ProjectTestUtil.Click(pc, "projectTreeView1_DragDrop", t.Tree, new DragEventArgs(null, 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.Move));
            Assert.Same(t.Root, file.Parent);
            Assert.EndsWith("*", t.Root.Text);
            // Dropped onto empty space, it stays where it was, in the tree and in the project.
            ProjectTestUtil.Click(pc, "projectTreeView1_NodeDragStart", file);
            // 5000 pixels below the root lies past every node, so the drop has no target.
            at = tv.PointToScreen(new System.Drawing.Point(b.X + 2, b.Y + 5000));
            ProjectTestUtil.Click(pc, "projectTreeView1_DragDrop", t.Tree, new DragEventArgs(null, 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.Move));
            Assert.Same(t.Root, file.Parent);

            t.Select(f2);
            // Deleting a folder asks for confirmation, and Yes removes the "Second" folder.
            ProjectTestUtil.Answer(() => ProjectTestUtil.Click(pc, "deleteFolderToolStripMenuItem_Click"), ProjectTestUtil.Press("Yes"));
            Assert.Null(Child(t.Root, "Second"));
            t.Frame.SaveProject();
            // After reloading, NewFolder1 is empty, it is the only folder left, and the moved file
            // sits at the root with its full path kept.
            Assert.True(t.Frame.OpenProject(ProjectManager.DefaultProjectFile));
            Assert.Empty(Child(t.Root, "NewFolder1").Nodes);
            Assert.Single(t.Root.Nodes.Cast<Node>(), n => n.Tag is FolderData);
            file = Child(t.Root, "q.sql");
            Assert.Equal(sql, ((SQLFileData)file.Tag).FullPath);
            t.Select(file);
            // Removing the file from the project marks the project changed.
            ProjectTestUtil.Click(pc, "removeSQLFileToolStripMenuItem_Click");
            Assert.Null(Child(t.Root, "q.sql"));
            Assert.EndsWith("*", t.Root.Text);
        }

        [Fact]
        public void ScriptOpensWhenDisconnected()
        {
            using var t = new ProjectTestUtil();
            // Program.Connection is static, so it is saved here and put back in finally, whatever
            // the test does.
            var saved = Program.Connection;
            string sql = t.Path_("d.sql");
            File.WriteAllText(sql, "select 2");
            var bar = ((WorkbenchManager)ProjectTestUtil.Field(t.Frame, "workbenchManager")).mainBar;
            int editors = bar.Items.Count;
            try
            {
                // Disconnect leaves Program.Connection null; the file the project node names still opens, with no error.
                Program.Connection = null;
                // With no answers given, any dialog would be closed and recorded, so an empty list
                // proves the open showed none.
                Assert.Empty(ProjectTestUtil.Answer(() => t.Frame.OpenSQLFile(sql)));
                Assert.Equal(editors + 1, bar.Items.Count);
            }
            finally { Program.Connection = saved; }
        }

        [Theory]
        [InlineData("Reports", false)]
        [InlineData("a.b", true)]
        [InlineData("me@x", true)]
        [InlineData("", true)]
        public void FolderNamesAreChecked(string name, bool refused)
        {
            using var t = new ProjectTestUtil();
            var pc = t.Frame.projectControl;
            t.Select(t.Root);
            ProjectTestUtil.Click(pc, "addFolderToolStripMenuItem_Click");
            var folder = Child(t.Root, "NewFolder1");
            // Cell's constructor is non-public, so Activator builds one for the folder node. The
            // event args carry the proposed name.
            var e = new CellEditEventArgs((Cell)Activator.CreateInstance(typeof(Cell), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { folder }, null), name);
            // A refused name brings one dialog, answered with OK, and sets Cancel. "Reports" is
            // accepted; "a.b", "me@x" and "" are refused and leave the name NewFolder1.
            var seen = ProjectTestUtil.Answer(() => ProjectTestUtil.Click(pc, "projectTreeView1_AfterCellEdit", t.Tree, e), ProjectTestUtil.Press("OK"));
            Assert.Equal(refused, e.Cancel);
            Assert.Equal(refused ? 1 : 0, seen.Count);
            Assert.Equal(refused ? "NewFolder1" : name, ((FolderData)folder.Tag).FolderName);
        }

        [Fact]
        public void StoredFilesAreListedForTheirConnectionAndDatabase()
        {
            using var t = new ProjectTestUtil();
            var saved = Program.Connection;
            try
            {
                // Sets Program.Connection to a SQLite provider switched to db, under the given
                // connection name. The assertions below show stored files are listed per
                // connection name and per database.
                void Use(string conn, string db) { var p = new SQLiteProvider(); p.ChangeDatabase(db); Program.Connection = new ConnectionData { ConnectionName = conn, Provider = p }; }
                Use("c_1", "db1");
                // Stores a one-byte stream as d1.sql under "Scripts" for the current connection
                // and database.
                t.Frame.Save("Scripts", "d1.sql", new MemoryStream(new byte[] { 65 }));
                t.Frame.SaveProject();
                Assert.Equal(new[] { "d1.sql" }, t.Frame.GetFiles("Scripts", ".sql"));
                // d1.sql already exists for this connection and database, so the next unique name
                // for base "d" is d2.sql.
                Assert.Equal("d2.sql", ((ProjectManager)ProjectTestUtil.Field(t.Frame, "projectManager")).GetUniqueFileName("d", "Scripts", ".sql"));
                // The same database under another connection name lists nothing.
                Use("c2", "db1");
                Assert.Empty(t.Frame.GetFiles("Scripts", ".sql"));
                // The same connection name with another database also lists nothing.
                Use("c_1", "db2");
                Assert.Empty(t.Frame.GetFiles("Scripts", ".sql"));
            }
            finally { Program.Connection = saved; }
        }
    }
}
