/*
 * Ribbon, menu and dock events of the main window are mostly handed on to AppManager,
 * workbenchManager, projectManager or the progress manager pbm, and the progress-service methods
 * here also just forward to pbm. Theme commands change the global StyleManager. The custom colour
 * button previews each hovered colour live, and the fields m_ColorSelected and m_BaseStyle let its
 * collapse handler undo the preview unless a colour was actually picked. Dock-tab changes hook a
 * deferred focus handler onto work controls. The project-storage Save overloads all end in
 * projectManager.StoreFile, except the path-based overload, which can also write straight to disk.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DevComponents.Editors.Interop;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Metro.ColorTables;
using DevComponents.DotNetBar.Rendering;
using IntelliLock.Licensing;
using log4net;
using Cymevio.Common.Framework.Controls;
using Cymevio.Common.Framework.Services;
using Cymevio.Common.Serialization;
using Cymevio.Database.Main.Controls;
using Cymevio.Database.Main.Data.Settings;
using Cymevio.Database.Main.Dialogs;
using Cymevio.Database.Main.Logic;
using Cymevio.Database.Main.Service;
using Cymevio.Database.Main.Visualizer;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Query;
using Cymevio.Database.Query.Editor;
using Cymevio.Database.Shared.Win;
using Cymevio.Framework.Data;
using Cymevio.Framework.Query;
using Cymevio.Framework.Services;
using IMessageService = Cymevio.Framework.Services.IMessageService;
using MenuItem = System.Windows.Forms.MenuItem;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Cymevio.Database.Main
{
    public partial class MainFrame : RibbonForm, IProjectService, IProjectStorageService, IConnectionService, IMainService, IDataService, IService, IReportService, IFrameworkServiceProvider, IProgressBarService, IEditorService, IFileSystem
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MainFrame));

        public static eDotNetBarStyle AppGuiStyle = eDotNetBarStyle.StyleManagerControlled;
        public static eTabStripStyle TabStripStyle = eTabStripStyle.Metro;

        /// <summary>
        /// The window title combines connection and database, e.g. connection "Local" and database
        /// "Sales" give "Local/Sales - " followed by the product name.
        /// </summary>
        private void SetDatabaseStatus(string dbName)
        {
            lbDatabase.Text = Resources.Db + dbName;
            Text = cd.ConnectionName + "/" + dbName + " - " + Application.ProductName;
        }  
        
        private void btnCodeFactory_Click(object sender, EventArgs e)
        {
            using (var d = new CodeFactoryDialog(Program.Connection.Provider, AppManager, settings.CodeTemplateFolder))
            {
                d.ShowDialog(this);
            }
        }

        private void miXmlToXmlDB_Click(object sender, EventArgs e)
        {
            AppManager.XmlToXmlDBConverter();
        }

        private void biPackageExport_Click(object sender, EventArgs e)
        {
            AppManager.PackageExport(this);
        }

        private void biPackageImport_Click(object sender, EventArgs e)
        {
            AppManager.PackageImport(this);
        }

        public void OpenConnectDialog()
        {
            // Nothing happens until a project file path is set; with a null or empty path the call
            // is silently ignored.
            if (!string.IsNullOrEmpty(projectFilePath)) Connect();
        }

        private void dotNetBarManager_BarClosing(object sender, BarClosingEventArgs e)
        {
            // Cancelling every closing request keeps the docked bars from being closed by the
            // user.
            e.Cancel = true;
        }

        private void btnTabClose_Click(object sender, EventArgs e)
        {
            workbenchManager.closeBarItem();
        }

        private void btnTabCloseAll_Click(object sender, EventArgs e)
        {
            workbenchManager.closeAllAppItems();
        }

        private void biSuggestion_Click(object sender, EventArgs e)
        {
            Feedback();
        }

        private void Feedback()
        {
            using (var d = new SupportDialog())
            {
                d.ShowDialog(this);
            }
        }

        private void mibtnFeedback_Click(object sender, EventArgs e)
        {
            Feedback();
        }        

        private void btnXsdImport_Click(object sender, EventArgs e)
        {
            AppManager.XsdImport(this);
        }
        
        private void btnImportCsv_Click(object sender, EventArgs e)
        {
            // The extension and node type tell ImportData which source format to offer; the CSV,
            // Excel and XML buttons differ only in this pair.
            AppManager.ImportData(this, ".csv", (int)DbTreeNode.NodeType.FileCsv);
        }

        private void btnExcelImport_Click(object sender, EventArgs e)
        {
            AppManager.ImportData(this, ".xlsx", (int)DbTreeNode.NodeType.FileExcel);
        }
       
        private void btnImportXml_Click(object sender, EventArgs e)
        {
            AppManager.ImportData(this, ".xml", (int)DbTreeNode.NodeType.FileXml);
        }

        private void btnDataImportFromConn_Click(object sender, EventArgs e)
        {
            // An empty extension with NodeType.None selects an import from a connection rather
            // than from a file.
            AppManager.ImportData(this, "", (int)DbTreeNode.NodeType.None);
        }

        private void dockSiteRight_DockChanged(object sender, EventArgs e)
        {
            // Dock events can fire while settings is still null; the change is then not recorded.
            if (settings != null) settings.DockStyle = dockSiteRight.Dock.ToString();
        }

        private void dockSiteRight_SizeChanged(object sender, EventArgs e)
        {
            if (settings != null) settings.ExplorerWidth = dockSiteRight.Width;
        }

        private void btnNewProject_Click_1(object sender, EventArgs e)
        {
            if (NewProject()) projectControl.ProjectStatusChanged();
        }
        
        private void biDbManager_Click(object sender, EventArgs e)
        {
            PopulateDatabases();
        }
                
        /// <summary>
        /// Both the Form and the Control overloads open the progress display through pbm.Show; only
        /// the three-argument overload uses pbm.Start.
        /// </summary>
        public void Start(IProgressService cancelService, string title, string msg, Form parent)
        {
            pbm.Show(cancelService, title, msg, parent);
        }

        public void Show(IProgressService cancelService, string title, string msg, Control parent)
        {
            pbm.Show(cancelService, title, msg, parent);
        }
        
        public void Start(IProgressService cancelService, string title, string msg)
        {
            pbm.Start(cancelService, title, msg);
        }

        public void StatusInfo(int step, string msg)
        {
            pbm.StatusInfo(step, msg);
        }

        public void Stop()
        {
            pbm.Stop();
        }

        /// <summary>
        /// This method hides Form.Close, so calling Close through a MainFrame reference stops the
        /// progress display and does not close the window.
        /// </summary>
        public void Close()
        {
            pbm.Stop();
        }
       
        #region ThemeEvents

        /// <summary>
        /// CommandParameter decides the action: a string is parsed as an eStyle name, and
        /// Enum.Parse throws on a name that is not in eStyle; a Color becomes a tint or Metro base
        /// colour.
        /// </summary>
        private void AppCommandTheme_Executed(object sender, EventArgs e)
        {
            ICommandSource bi = sender as ICommandSource;
            if (bi.CommandParameter is string)
            {
                eStyle style = (eStyle)Enum.Parse(typeof(eStyle), bi.CommandParameter.ToString());
                if (style == eStyle.Office2016Black)
                {
                    // Office2016Black gets its own setup: glass off, upper-case File button and
                    // ribbon tab captions, a Segoe UI ribbon font, smaller switch-button sizes and
                    // the DarkBlue Metro palette, all applied before the style itself is set.
                    this.EnableGlass = false;
                    this.buttonFile.Text = this.buttonFile.Text.ToUpper();
                    foreach (BaseItem objItem in RibbonControl.Items)
                    {
                        RibbonTabItem rbi = objItem as RibbonTabItem;
                        if (rbi != null)
                            rbi.Text = rbi.Text.ToUpper();
                    }
                    this.buttonFile.BackstageTabEnabled = true;
                    this.ribbonControl1.RibbonStripFont = new Font("Segoe UI", 9.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)(0));
                    if (style == eStyle.Office2016Black)
                    {
                        StyleManager.MetroColorGeneratorParameters = MetroColorGeneratorParameters.DarkBlue;
                    }
                    this.switchButtonItem1.SwitchWidth = 12;
                    this.switchButtonItem1.ButtonWidth = 42;
                    this.switchButtonItem1.ButtonHeight = 19;
                    StyleManager.MetroColorGeneratorParameters = MetroColorGeneratorParameters.DarkBlue;
                    StyleManager.Style = eStyle.Office2016Black;
                }
                else
                {
                    StyleManager.ChangeStyle(style, Color.Empty);
                    // For Office2010Blue and the three Office2007 styles the File button opens a
                    // plain menu; every other style gets the backstage view.
                    if (style == eStyle.Office2010Blue || style == eStyle.Office2007Blue || style == eStyle.Office2007Silver || style == eStyle.Office2007Black)
                        this.buttonFile.BackstageTabEnabled = false;
                    else
                        this.buttonFile.BackstageTabEnabled = true;
                }               
            }
            else if (bi.CommandParameter is Color)
            {
                Color parmColor = (Color)bi.CommandParameter;
                if (StyleManager.IsMetro(StyleManager.Style))
                {
                    // Metro styles take the colour as the base of a generated palette on a white
                    // canvas; older styles get it as a tint.
                    StyleManager.MetroColorGeneratorParameters = new MetroColorGeneratorParameters(Color.White, parmColor);
                }
                else
                    StyleManager.ColorTint = parmColor;
            }
        }

        
        /// <summary>
        /// All ampersands are stripped so the mnemonic marker cannot disturb word detection, then
        /// one is put back at the first one's index. Example: "sa&amp;ve as" has the marker at
        /// index 2, becomes "save as", then "Save As", then "Sa&amp;ve As"; "&amp;file" goes
        /// through the else branch and becomes "&amp;File".
        /// </summary>
        private string ToTitleCase(string text)
        {
            if (text.Contains("&"))
            {
                int intIndex = text.IndexOf('&');
                text = text.Replace("&", "");
                text = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());
                if (intIndex > 0)
                    text = text.Substring(0, intIndex) + "&" + text.Substring(intIndex);
                else
                    text = "&" + text;

                return text;
            }

            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());                
        }

        private void buttonStyleCustom_ExpandChange(object sender, EventArgs e)
        {
            // Opening the picker clears the selection flag and stores the current style, so a
            // hover preview can be undone.
            if (buttonStyleCustom.Expanded)
            {
                m_ColorSelected = false;
                m_BaseStyle = StyleManager.Style;
            }
            else
            {
                // Closing without a pick reverts the preview: Metro styles go back to the default
                // colour parameters, which need not be the ones in use before; other styles return
                // to the stored base style with no tint.
                if (m_ColorSelected == false)
                {
                    if (StyleManager.IsMetro(StyleManager.Style))
                    {
                        StyleManager.MetroColorGeneratorParameters = MetroColorGeneratorParameters.Default;
                    }
                    else
                        StyleManager.ChangeStyle(m_BaseStyle, Color.Empty);
                }
            }
        }

        private void buttonStyleCustom_ColorPreview(object sender, ColorPreviewEventArgs e)
        {
            if (StyleManager.IsMetro(StyleManager.Style))
            {
                // Each hover applies the colour at once; buttonStyleCustom_ExpandChange reverts it
                // unless buttonStyleCustom_SelectedColorChanged runs first.
                StyleManager.MetroColorGeneratorParameters = new MetroColorGeneratorParameters(Color.White, e.Color);
            }
            else
                StyleManager.ColorTint = e.Color;
        }
        private void buttonStyleCustom_SelectedColorChanged(object sender, EventArgs e)
        {
            // Setting the flag stops the collapse handler from reverting. Storing the colour as
            // CommandParameter means AppCommandTheme_Executed handles this button through its
            // Color branch.
            m_ColorSelected = true;
            buttonStyleCustom.CommandParameter = buttonStyleCustom.SelectedColor;
        }
        
        #endregion

        private void miLicInfo_Click(object sender, EventArgs e)
        {
            LicenseInfoDialog dialog = new LicenseInfoDialog();
            // The dialog is filled from the licensing library's info dictionary before it is shown
            // modally.
            dialog.SetLicenseInfo(LicenseManager.LicenseInfoDic);
            dialog.ShowDialog();
        }

        public string AppPath
        {
            get { return workbenchManager.AppPath; }
        }

        public Cymevio.Common.Framework.Settings.EditorSettings EditorSettings
        {
            get { return workbenchManager.EditorSettings; }
        }

        public string GetSnippetPath(QueryType qtype, string snipName)
        {
            return workbenchManager.GetSnippetPath(qtype, snipName);
        }

        public Form ParentFrame
        {
            get { return this; }
        }

        private void dotNetBarManager_DockTabChange(object sender, DockTabChangeEventArgs e)
        {
            var docItem = e.NewTab;
            // Focusleri yonet
            var item = docItem as DockContainerItem;
            // Only tabs that are dock containers hosting a BaseWorkControl get focus handling;
            // other tabs are ignored.
            if (docItem != null && item != null)
            {
                var item2 = item.Control as BaseWorkControl;
                if (item2 != null)
                {
                    var bitem = item.Control;
                    // The handler is removed before it is added, so a control keeps one handler
                    // however often its tab is chosen.
                    bitem.Enter -= new EventHandler(WorkControl_Enter);
                    bitem.Enter += new EventHandler(WorkControl_Enter);
                    // The first item is selected right away, while WorkControl_Enter moves focus
                    // to the first child control later, when the control is entered.
                    item2.SelectFirstItem();
                }
            }
        }

        /// <summary>
        /// BeginInvoke defers the focus until the Enter event has finished. The control must have
        /// at least one child, or Controls[0] throws. Focus that has left the control in the
        /// meantime is not pulled back, or two such controls would pull it back and forth for ever.
        /// </summary>
        private void WorkControl_Enter(object sender, EventArgs e)
        {
            // The cast throws if the sender is not a UserControl; the handler is attached only to
            // BaseWorkControl instances.
            UserControl control = (UserControl)sender;
            control.BeginInvoke(new Action<UserControl>(p =>
                                  {
                                      if (p.ContainsFocus)
                                      {
                                          p.Controls[0].Focus();
                                      }
                                  }), control);
        }

        private void btnBackupManager_Click(object sender, EventArgs e)
        {
            this.AddWorkbenchControl<BackupManagerControl>(null, "Backup", "Backup Manager", false, null);
        }
        
        private void btnMonitor1_Click(object sender, EventArgs e)
        {
            try
            {
                // The monitor is looked for next to the running executable; if it cannot be
                // started, Process.Start throws and the catch passes the exception on unchanged.
                System.Diagnostics.Process.Start(Path.Combine(Application.StartupPath, "DatabaseMonitor.exe"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            Connect();
        }

        private void btnOpenDb_Click(object sender, EventArgs e)
        {
            OpenFile();
        }

        private void btnShell_Click(object sender, EventArgs e)
        {
            workbenchManager.AddQueryEditor(this, typeof(SqlShellQueryControl), "SQL Shell ", "SQL", "", "", Resources.console24);
        }

        private void RibbonStateCommand_Executed(object sender, EventArgs e)
        {
            // Checked holds the state the next click applies, not the current state: when Checked
            // is true the ribbon expands and Checked turns false, so the next click collapses it.
            ribbonControl1.Expanded = RibbonStateCommand.Checked;
            RibbonStateCommand.Checked = !RibbonStateCommand.Checked;
        }

        #region "IProjectService Members"

        public List<string> GetFiles(string folder, string ext)
        {
            return projectManager.GetFiles(folder,ext);
        }

        public void OpenFile(string folder, string fileName)
        {
        }
        
        public Stream Open(string folder, string fileName)
        {
            return null;
        }
        public string Save<T>(string folder, string fileName, string filter, object data)
        {
            // The serialized data is passed to the four-argument overload, so saving a typed
            // object follows the same project-or-disk choice as saving a stream.
            return Save(folder, fileName, filter, SerializationUtility.SerializeXml<T>(data));
        }
        public string Save(string folder, string fileName, Stream data)
        {
            // The file name is returned unchanged, as a reference that refers into the project
            // folder.
            projectManager.StoreFile(folder, fileName, data);
            return fileName;
        }

        public string Save(string folder, string filePath, string filter, Stream data)
        {
            bool save2Project = true;
           
            string dir = "";
            // Examples of the three cases: "..\Reports\a.rpt" has a directory starting with "..",
            // so it goes into the project; "C:\out\a.rpt" has a directory not starting with "..",
            // so it goes to disk; "a.rpt" or an empty path has no directory, so the dialog
            // decides.
            string ext = Path.GetExtension(filePath);
            if (filePath != string.Empty)
            {
                dir = Path.GetDirectoryName(filePath);
            }
            string fileName = Path.GetFileName(filePath);
            save2Project = dir.StartsWith("..");

            // Show report file location dialog
            if (dir == string.Empty)
            {
                using (FileLocationDialog rfd = new FileLocationDialog(folder, fileName, filter, ext))
                {
                    if (rfd.ShowDialog(this) == DialogResult.OK)
                    {
                        save2Project = rfd.SaveToProject;
                        filePath = rfd.FilePath;

                        if (rfd.FileName != string.Empty)
                             fileName = rfd.FileName;
                    }
                    else
                    {
                        // On cancel nothing is stored and the caller gets back the path it passed
                        // in.
                        return filePath;
                    }
                }
            }


            if (save2Project)
            {
                // The file goes under the folder argument, not the directory in the path, and the
                // returned relative path is rebuilt from that folder, e.g. folder "Reports" and
                // "a.rpt" give "..\Reports\a.rpt".
                projectManager.StoreFile(folder, fileName, data);
                filePath = "..\\" + folder + "\\" + fileName;
            }
            else
            {
                using(var ms = new MemoryStream())
                {
                    // CopyTo reads from the stream's current position, so the caller must have
                    // rewound data; the whole content is buffered in memory before one write that
                    // replaces any existing file.
                    data.CopyTo(ms);
                    File.WriteAllBytes(filePath, ms.ToArray());
                }
            }            
            return filePath;
        }

        public bool Save(string folder, string fileName, string content)
        {
            using (var ms = new MemoryStream())
            {
                // StoreFile is called inside the writer's using block because disposing the
                // StreamWriter also closes the MemoryStream it wraps.
                using (StreamWriter sw = new StreamWriter(ms))
                {
                    sw.Write(content);
                    sw.Flush();
                    // Rewinding after the flush lets StoreFile read the written text from its
                    // start; otherwise it would read from the end and get nothing.
                    ms.Position = 0;
                    projectManager.StoreFile(folder, fileName, ms);
                }
            }
            // The result is always true; a failure inside StoreFile surfaces as an exception, not
            // as false.
            return true;
        }
        #endregion
    }
}
