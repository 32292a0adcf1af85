/*
 * Base for workbench tabs, a UserControl that editors and lists derive from. Init or InitEditor
 * store the database provider and the framework service provider, and resolve the message,
 * application and main services from it. Subclasses override SetFocus, SelectFirstItem and
 * OpenFile. They build their content with AddChild and AddList, and run risky work through Try,
 * which relies on ims having been resolved by one of the two init methods.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Cymevio.Database.Main.Service;
using Cymevio.Database.Provider;
using Cymevio.Framework.Services;

namespace Cymevio.Common.Framework.Controls
{
    // Base of every workbench tab. Services come from ifsp the way MainFrame.GetService<T> serves them.
    public class BaseWorkControl : UserControl
    {
        public DatabaseProvider provider;
        /// <summary>
        /// Set only by Init; InitEditor leaves it as it was.
        /// </summary>
        public DockContainerItem docItem;
        public string ModuleName;
        protected IFrameworkServiceProvider ifsp;
        protected IMessageService ims;
        protected IApplicationService iapp;
        protected IMainService mainService;

        public virtual void InitEditor(DatabaseProvider provider, Form parentForm, IFrameworkServiceProvider ifsp, object hint)
        {
            SetServices(provider, ifsp);
        }

        public virtual void Init(Form parent, DatabaseProvider provider, DockContainerItem docItem, IFrameworkServiceProvider ifsp, string filePath, string content)
        {
            this.docItem = docItem;
            SetServices(provider, ifsp);
        }

        /// <summary>
        /// With a null ifsp the three service fields keep the values they had before.
        /// </summary>
        void SetServices(DatabaseProvider provider, IFrameworkServiceProvider ifsp)
        {
            this.provider = provider;
            this.ifsp = ifsp;
            if (ifsp != null)
            {
                ims = ifsp.GetService<IMessageService>();
                iapp = ifsp.GetService<IApplicationService>();
                mainService = ifsp.GetService<IMainService>();
            }
        }

        /// <summary>
        /// Gives focus to the first child only; a control without children does nothing.
        /// </summary>
        public virtual void SetFocus()
        {
            if (Controls.Count > 0)
            {
                Controls[0].Focus();
            }
        }

        public virtual void SelectFirstItem()
        {
        }

        public virtual void OpenFile(string filePath, Stream data)
        {
        }

        /// <summary>
        /// Clears any earlier selection so only the first item ends up selected, and focuses it so
        /// arrow keys move on from there; an empty list is left unchanged.
        /// </summary>
        protected void SelectFirstItem(ListView listView)
        {
            if (listView.Items.Count > 0)
            {
                listView.SelectedItems.Clear();
                listView.Items[0].Selected = true;
                listView.Items[0].Focused = true;
            }
        }

        protected void SortItems(ListView listView)
        {
            listView.Sort();
        }

        /// <summary>
        /// Clipboard.SetText rejects null or empty text, so such text leaves the clipboard as it
        /// was.
        /// </summary>
        protected void CopyToClipboard(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                Clipboard.SetText(text);
            }
        }

        // Runs action; an error shows in the program's error dialog.
        protected void Try(Action action)
        {
            try { action(); }
            catch (Exception ex) { ims.ShowErrorDialog(ex); }
        }

        // Adds the control that fills the tab; the first one added becomes Controls[0], which MainFrame focuses.
        protected T AddChild<T>(T control) where T : Control
        {
            control.Dock = DockStyle.Fill;
            Controls.Add(control);
            return control;
        }

        protected ListView AddList(params string[] columns)
        {
            // Every column gets a fixed width of 200 pixels; HideSelection false keeps the
            // selected row visible after the list loses focus.
            var list = AddChild(new ListView { View = View.Details, FullRowSelect = true, HideSelection = false });
            foreach (string c in columns)
            {
                list.Columns.Add(c, 200);
            }
            // Mono leaves the column headers unpainted when the list was filled while hidden; an update as it shows lays them out.
            list.VisibleChanged += (s, e) => { if (list.Visible) { list.BeginUpdate(); list.EndUpdate(); } };
            return list;
        }
    }
}
