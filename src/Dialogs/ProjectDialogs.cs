/*
 * Project and connection dialogs that leave the real work to the project and connection services
 * they are given. ConnectDialog lists a connections enumerable and connects the selected entry on
 * OK. ProjectSetupDialog is reached only through its static Show, which remembers the chosen
 * engine index in a static field for the next call. ProjectSelectorDialog is built inside its
 * static Show, and a button handler records which action to dispatch after the dialog closes.
 * FileLocationDialog only reports the chosen location through its properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Framework.Data;
using Cymevio.Framework.Services;
using Cymevio.Database.Provider;
using Cymevio.Database.Main.Data.Project;
using Cymevio.Database.Main.Data.Settings;
using Cymevio.Database.Main.Service;

namespace Cymevio.Database.Main.Dialogs
{
    // Picks one of the project's connections and connects it through the project service.
    public class ConnectDialog : BaseDialog
    {
        private readonly IProjectService ips;
        private readonly IEnumerable connections;
        /// <summary>
        /// DisplayMember makes each entry show its ConnectionName property.
        /// </summary>
        private readonly ListBox list = new ListBox() { DisplayMember = "ConnectionName" };

        public ConnectDialog(IProjectService ips, IEnumerable connections, IConnectionService ics, IMessageService ims) : base("Connect")
        {
            this.ips = ips;
            this.connections = connections;
            // Setting DialogResult on a modal form closes it, but only when an entry is selected.
            Fill(list).DoubleClick += (s, e) => { if (list.SelectedItem != null) DialogResult = DialogResult.OK; };
            // After a connection is added the enumerable is read again, so a collection that holds
            // the new entry shows it.
            AddButton("New...", DialogResult.None, (s, e) => { ics.AddConnection(this); PopulateConnections(); });
        }

        /// <summary>
        /// The constructor does not call this, so the list stays empty until it runs.
        /// </summary>
        public void PopulateConnections()
        {
            list.Items.Clear();
            // A null enumerable gives an empty list.
            foreach (object c in connections ?? new object[0]) list.Items.Add(c);
            if (list.Items.Count > 0) list.SelectedIndex = 0;
        }

        protected override bool Commit()
        {
            // Anything that is not ConnectionData, or no selection, connects nothing, but Commit
            // still succeeds.
            var cd = list.SelectedItem as ConnectionData;
            if (cd != null) ips.Connect(cd);
            return true;
        }
    }

    // New mode writes a new project file and leaves it as the current project; edit mode renames the current one.
    public class ProjectSetupDialog : BaseDialog
    {
        /// <summary>
        /// Shared across dialogs and written by Show after every use, whatever the result.
        /// </summary>
        public static int lastSelectedItem;
        private readonly IConnectionService ics;
        private readonly bool edit;
        private readonly TextBox name, file;
        private readonly ComboBox engine = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList };

        /// <summary>
        /// Private, so the dialog is created only inside Show.
        /// </summary>
        private ProjectSetupDialog(IConnectionService ics, ApplicationManager app, bool edit, int lastEngine) : base(edit ? "Edit Project" : "New Project")
        {
            this.ics = ics;
            this.edit = edit;
            ProjectData p = edit ? ics.ProjectCurrent : null;
            name = Edit("Project name", (p == null ? null : p.ProjectName) ?? "New Project");
            // Without a workspace the default file name has no folder and resolves later against
            // the current directory.
            file = Edit("Project file", (p == null ? null : p.ProjectFullPath) ?? Path.Combine((app == null ? null : app.WorkSpace) ?? "", "New Project.dmproj"));
            // In edit mode only the name can change, so the path is locked.
            file.ReadOnly = edit;
            Field("Database engine", engine);
            foreach (ProviderType pt in ApplicationManager.Providers) engine.Items.Add(pt);
            // An out-of-range index falls back to the first engine: lastEngine 5 with 3 engines
            // selects 0.
            if (engine.Items.Count > 0) engine.SelectedIndex = lastEngine >= 0 && lastEngine < engine.Items.Count ? lastEngine : 0;
            // Only a new project gets a file browser.
            if (!edit) AddButton("Browse...", DialogResult.None, (s, e) =>
            {
                using (var sfd = new SaveFileDialog { Filter = "Project File (*.dmproj)|*.dmproj", FileName = file.Text })
                {
                    if (sfd.ShowDialog(this) == DialogResult.OK) file.Text = sfd.FileName;
                }
            });
        }

        public static DialogResult Show(Form parent, IConnectionService ics, ApplicationManager app, bool edit, int lastEngine)
        {
            using (var d = new ProjectSetupDialog(ics, app, edit, lastEngine))
            {
                DialogResult r = d.ShowDialog(parent);
                // No selection (-1) is stored as 0.
                lastSelectedItem = Math.Max(0, d.engine.SelectedIndex);
                return r;
            }
        }

        protected override bool Commit()
        {
            if (name.Text.Trim().Length == 0 || file.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "Please enter the project name and file.", Text);
                return false;
            }
            // Edit mode changes the current project object in place; new mode builds a fresh one.
            ProjectData p = edit ? ics.ProjectCurrent : new ProjectData();
            p.ProjectName = name.Text.Trim();
            if (edit)
            {
                // The explorer's project node takes the new name and the project is marked changed.
                var mf = ics as MainFrame;
                if (mf != null)
                {
                    // The first node of the first tree in the project control is the project node,
                    // and its label is rebuilt from Resources.Project.
                    mf.projectControl.Controls.OfType<DevComponents.AdvTree.AdvTree>().First().Nodes[0].Text = string.Format(Resources.Project, p.ProjectName);
                    p.IsChanged = false;
                    mf.projectControl.ProjectStatusChanged();
                }
                return true;
            }
            // A relative path resolves against the process's current directory.
            string path = Path.GetFullPath(file.Text.Trim());
            // Creates any missing folders; ones that already exist are fine.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            p.ProjectFullPath = path;
            ics.ProjectCurrent = p;
            ics.ProjectFilePath = path;
            // Saving comes after the new project and its path are set on the service.
            ics.SaveProject();
            return true;
        }
    }

    // Offers the recent projects, a file browser or a new project; parent serves as the project service.
    public class ProjectSelectorDialog : BaseDialog
    {
        private ProjectSelectorDialog() : base("Select Project") { }

        public static void Show(Form parent, ApplicationManager app, List<ProjectFile> recentFiles)
        {
            // 0 opens the selected recent file, 1 browses and 2 creates a new project; the button
            // handlers set 1 or 2.
            int action = 0;
            string sel;
            using (var d = new ProjectSelectorDialog())
            {
                var list = d.Fill(new ListBox());
                // The list is reversed so the last-added files come first, and files that no
                // longer exist are left out.
                foreach (ProjectFile f in Enumerable.Reverse(recentFiles ?? new List<ProjectFile>()))
                    if (File.Exists(f.FilePath)) list.Items.Add(f.FilePath);
                if (list.Items.Count > 0) list.SelectedIndex = 0;
                d.AddButton("New...", DialogResult.OK, (s, e) => action = 2);
                d.AddButton("Browse...", DialogResult.OK, (s, e) => action = 1);
                // Cancel or closing the box does nothing.
                if (d.ShowDialog(parent) != DialogResult.OK) return;
                var ips = parent as IProjectService;
                // Without a project service as parent, no action is taken.
                if (ips == null) return;
                sel = list.SelectedItem as string;
                if (action == 1) ips.OpenProject();
                else if (action == 2) ips.NewProject();
                else if (sel != null) ips.OpenProject(sel);
            }
        }
    }

    // Chooses between storing a file in the project archive and saving it to disk.
    public class FileLocationDialog : BaseDialog
    {
        private readonly RadioButton toProject, toDisk;
        private readonly TextBox name, path;

        /// <summary>
        /// These three are set only by Commit; until then they hold false or empty strings.
        /// </summary>
        public bool SaveToProject { get; private set; }
        public string FilePath { get; private set; } = "";
        public string FileName { get; private set; } = "";

        public FileLocationDialog(string folder, string fileName, string filter, string ext) : base("Save File")
        {
            toProject = Field("", new RadioButton { Text = "Store in the project folder \"" + folder + "\"", Checked = true, AutoSize = true });
            name = Edit("File name", fileName);
            toDisk = Field("", new RadioButton { Text = "Save to disk", AutoSize = true });
            path = Edit("Path", "");
            // On disk the name takes the filter's extension, which may differ from the one the project stores it under.
            string diskExt = filter.Substring(filter.LastIndexOf("*.") + 1);
            AddButton("Browse...", DialogResult.None, (s, e) =>
            {
                using (var sfd = new SaveFileDialog { Filter = filter, DefaultExt = diskExt, FileName = Path.ChangeExtension(name.Text, diskExt) })
                {
                    // Choosing a path also switches the choice to disk.
                    if (sfd.ShowDialog(this) == DialogResult.OK) { path.Text = sfd.FileName; toDisk.Checked = true; }
                }
            });
        }

        protected override bool Commit()
        {
            SaveToProject = toProject.Checked;
            // Storing in the project keeps only the entered name; on disk the full chosen path is
            // returned, with its file name split out below.
            FilePath = SaveToProject ? name.Text : path.Text;
            FileName = SaveToProject ? name.Text : Path.GetFileName(path.Text);
            // An empty name or path fails Commit.
            return FileName.Length > 0;
        }
    }
}
