// Stand-in for DevComponents DotNetBar written for this project: bars, ribbon, dock sites and panels over WinForms.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevComponents.DotNetBar {
    // Hosts an item collection and renders it into a ToolStrip; re-rendering is coalesced until the handle exists.
    public class ItemBar : Control, ISupportInitialize {
        internal readonly ToolStrip strip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Fill };
        bool dirty = true, posted;
        public ItemBar() {
            Items = new ItemCollection(this, Rebuild);
            Controls.Add(strip);
        }
        public ItemCollection Items { get; }
        /// <summary>
        /// Stored only: the bar is always drawn as a plain ToolStrip, while DotNetBar draws each
        /// bar in the chosen style.
        /// </summary>
        public eDotNetBarStyle Style { get; set; }
        public bool Stretch { get; set; }
        public string LicenseKey { get; set; }
        public void BeginInit() { }
        public virtual void EndInit() { }
        internal virtual void Rebuild() {
            dirty = true;
            if (IsHandleCreated && !posted) { posted = true; BeginInvoke((Action)Build); }
        }
        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); Build(); }
        void Build() {
            posted = false;
            if (!dirty || IsDisposed) return;
            dirty = false;
            strip.SuspendLayout();
            strip.Items.Clear();
            Fill();
            strip.ResumeLayout();
            Built();
        }
        internal virtual void Built() { }
        internal virtual void Fill() => BaseItem.Fill(strip.Items, Items, false);
        protected override void OnControlAdded(ControlEventArgs e) {
            base.OnControlAdded(e);
            if (e.Control != strip) strip.SendToBack();
        }
    }

    // A toolbar or status bar; with LayoutType DockContainer a tab strip whose tabs show their DockContainerItem.Control.
    public class Bar : ItemBar {
        DockContainerItem sel;
        eLayoutType layout;
        public eLayoutType LayoutType { get => layout; set { layout = value; strip.Dock = Tabs ? DockStyle.Top : DockStyle.Fill; Rebuild(); } }
        bool Tabs => layout == eLayoutType.DockContainer;
        public bool CloseSingleTab { get; set; }
        public bool DockTabCloseButtonVisible { get; set; }
        public bool AlwaysDisplayDockTab { get; set; }
        public bool TabNavigation { get; set; }
        public eTabStripAlignment DockTabAlignment { get; set; }
        public eBarType BarType { get; set; }
        public bool AutoSyncBarCaption { get; set; }
        /// <summary>
        /// These Can flags are stored only; the bar here can never be customized, hidden, undocked
        /// or redocked by the user, whereas DotNetBar uses them to allow or forbid each of those.
        /// </summary>
        public bool CanCustomize { get; set; }
        public bool CanDockBottom { get; set; }
        public bool CanDockLeft { get; set; }
        public bool CanDockRight { get; set; }
        public bool CanDockTop { get; set; }
        public bool CanHide { get; set; }
        public bool CanUndock { get; set; }
        public eBorderType DockedBorderStyle { get; set; }
        public eGrabHandleStyle GrabHandleStyle { get; set; }
        public eBackgroundImagePosition BackgroundImagePosition { get; set; }
        public eBarImageSize ImageSize { get; set; }
        public ImageList Images { get; set; }
        public ImageList ImagesLarge { get; set; }
        public Color SingleLineColor { get; set; }
        public event DotNetBarManager.DockTabChangeEventHandler DockTabChange;
        public event DockTabClosingEventHandler DockTabClosing;
        public event DockTabClosingEventHandler DockTabClosed;

        public DockContainerItem SelectedDockContainerItem {
            get => sel;
            set {
                if (value == sel) { Sync(); return; }
                var old = sel;
                sel = value;
                Sync();
                if (value == null) return;
                var e = new DockTabChangeEventArgs(old, value);
                DockTabChange?.Invoke(this, e);
                (Parent as DockSite)?.Manager?.OnDockTabChange(this, e);
            }
        }
        public int SelectedDockTab {
            get => Items.IndexOf(sel);
            set => SelectedDockContainerItem = value >= 0 && value < Items.Count ? Items[value] as DockContainerItem : null;
        }
        public void CloseDockTab(DockContainerItem item) {
            int i = Items.IndexOf(item);
            if (i < 0) return;
            var e = new DockTabClosingEventArgs(item);
            DockTabClosing?.Invoke(this, e);
            if (e.Cancel) return;
            Items.Remove(item);
            if (sel == item) sel = null;
            Sync();
            DockTabClosed?.Invoke(this, e);
            if (sel == null && Items.Count > 0) SelectedDockContainerItem = Items[Math.Min(i, Items.Count - 1)] as DockContainerItem;
        }
        public void RecalcLayout() { Sync(); PerformLayout(); }
        internal override void Rebuild() { base.Rebuild(); Sync(); }
        internal override void Fill() {
            base.Fill();
            if (Tabs && DockTabCloseButtonVisible && Items.Count > 0) {
                var x = new ToolStripButton("\u00d7") { Alignment = ToolStripItemAlignment.Right };
                x.Click += (s, e) => { if (sel != null) CloseDockTab(sel); };
                strip.Items.Add(x);
            }
        }
        public override void EndInit() => Sync();
        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); Sync(); }
        protected override void OnVisibleChanged(EventArgs e) { base.OnVisibleChanged(e); if (Visible) Sync(); }

        // Hosts the tabs' controls and shows only the selected one.
        internal void Sync() {
            if (!Tabs) return;
            if (sel != null && !Items.Contains(sel)) sel = null;
            foreach (var d in Items.OfType<DockContainerItem>()) {
                var c = d.Control;
                if (c != null && !c.IsDisposed && c.Parent != this) { c.Dock = DockStyle.Fill; Controls.Add(c); }
            }
            var want = sel?.Control;
            foreach (Control c in Controls)
                if (c != strip && c != want && !(c is ContextMenuBar)) c.Visible = false;
            foreach (var d in Items) d.Upd();
            if (want == null || want.IsDisposed) return;
            want.BringToFront();
            want.Visible = true;
            // Callers may hide the control right after selecting its tab; show it again once they are done.
            if (IsHandleCreated) BeginInvoke((Action)(() => { if (sel?.Control == want && !want.IsDisposed && !want.Visible) want.Visible = true; }));
        }
    }

    // Invisible holder of popup menus; SetContextMenuEx turns an item's SubItems into a control's context menu.
    public class ContextMenuBar : ItemBar {
        public ContextMenuBar() { Visible = false; }
        public void SetContextMenuEx(Control control, BaseItem menu) {
            var cms = new ContextMenuStrip();
            cms.Items.Add(new ToolStripSeparator());
            cms.Opening += (s, e) => {
                cms.Items.Clear();
                BaseItem.Fill(cms.Items, menu.SubItems, true);
                e.Cancel = cms.Items.Count == 0;
            };
            control.ContextMenuStrip = cms;
            if (control is ItemBar b) b.strip.ContextMenuStrip = cms;
        }
    }

    public class DocumentBaseContainer { }
    public class DocumentBarContainer : DocumentBaseContainer {
        /// <summary>
        /// Width and height are dropped here; DotNetBar keeps them as the container's layout size.
        /// </summary>
        public DocumentBarContainer(Bar bar, int width, int height) { Bar = bar; }
        public Bar Bar { get; }
    }
    public class DocumentDockContainer : DocumentBaseContainer {
        public DocumentDockContainer() { }
        /// <summary>
        /// Both arguments are ignored here; DotNetBar holds the items as its documents and lays
        /// them out in the given orientation.
        /// </summary>
        public DocumentDockContainer(DocumentBaseContainer[] items, eOrientation orientation) { }
    }

    public class DockSite : Control {
        internal DotNetBarManager Manager;
        public DocumentDockContainer DocumentDockContainer { get; set; }
        public eBackgroundImagePosition BackgroundImagePosition { get; set; }
        protected override void OnControlAdded(ControlEventArgs e) {
            base.OnControlAdded(e);
            if (e.Control is Bar) e.Control.Dock = DockStyle.Fill;
        }
    }

    public class ColorSchemeColor {
        public eColorSchemePart ColorSchemePart { get; set; }
    }
    public class PanelStyle {
        public StringAlignment Alignment { get; set; }
        public int GradientAngle { get; set; }
        public ColorSchemeColor BackColor1 { get; } = new ColorSchemeColor();
        public ColorSchemeColor BackColor2 { get; } = new ColorSchemeColor();
        public ColorSchemeColor BorderColor { get; } = new ColorSchemeColor();
        public ColorSchemeColor ForeColor { get; } = new ColorSchemeColor();
    }
    public class PanelDockContainer : Panel {
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public Color DisabledBackColor { get; set; }
        public PanelStyle Style { get; } = new PanelStyle();
    }

    public class RibbonSystemText {
        public string MaximizeRibbonText { get; set; }
        public string MinimizeRibbonText { get; set; }
        public string QatAddItemText { get; set; }
        public string QatCustomizeMenuLabel { get; set; }
        public string QatCustomizeText { get; set; }
        public string QatDialogAddButton { get; set; }
        public string QatDialogCancelButton { get; set; }
        public string QatDialogCaption { get; set; }
        public string QatDialogCategoriesLabel { get; set; }
        public string QatDialogOkButton { get; set; }
        public string QatDialogPlacementCheckbox { get; set; }
        public string QatDialogRemoveButton { get; set; }
        public string QatPlaceAboveRibbonText { get; set; }
        public string QatPlaceBelowRibbonText { get; set; }
        public string QatRemoveItemText { get; set; }
    }

    // A header strip (quick-access items, then Items: File button, tabs, extra buttons) above the selected tab's panel.
    public class RibbonControl : ItemBar {
        bool expanded = true;
        int fullHeight;
        public RibbonControl() {
            QuickToolbarItems = new ItemCollection(this, Rebuild);
            strip.Dock = DockStyle.Top;
        }
        public ItemCollection QuickToolbarItems { get; }
        /// <summary>
        /// Stored only; DotNetBar's ribbon draws the form's caption inside itself when this is set,
        /// and this stub never does.
        /// </summary>
        public bool CaptionVisible { get; set; }
        public Font KeyTipsFont { get; set; }
        public Font RibbonStripFont { get; set; }
        public int TabGroupHeight { get; set; }
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public RibbonSystemText SystemText { get; } = new RibbonSystemText();
        public bool Expanded {
            get => expanded;
            set {
                if (expanded == value) return;
                expanded = value;
                if (!value) { fullHeight = Height; Height = strip.Height; }
                else if (fullHeight > 0) Height = fullHeight;
                Sync();
            }
        }
        internal override void Fill() {
            BaseItem.Fill(strip.Items, QuickToolbarItems, false);
            base.Fill();
        }
        internal override void Rebuild() { base.Rebuild(); Sync(); }
        protected override void OnControlAdded(ControlEventArgs e) {
            base.OnControlAdded(e);
            if (e.Control is RibbonPanel) { e.Control.Dock = DockStyle.Fill; Sync(); }
        }
        internal void Sync() {
            var tabs = Items.OfType<RibbonTabItem>().ToList();
            var s = tabs.FirstOrDefault(t => t.Checked && t.Visible) ?? tabs.FirstOrDefault(t => t.Visible);
            foreach (var t in tabs) if (t.Panel != null) t.Panel.Visible = expanded && t == s;
        }
    }

    public class RibbonPanel : Panel {
        public RibbonPanel() { AutoScroll = true; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public ElementStyle Style { get; } = new ElementStyle();
        public ElementStyle StyleMouseDown { get; } = new ElementStyle();
        public ElementStyle StyleMouseOver { get; } = new ElementStyle();
        protected override void OnControlAdded(ControlEventArgs e) {
            base.OnControlAdded(e);
            if (e.Control is RibbonBar && e.Control.Dock == DockStyle.None) e.Control.Dock = DockStyle.Left;
        }
        // Bars that do not fit the window's width are reached with a horizontal scroll bar.
        protected override void OnLayout(LayoutEventArgs e) {
            AutoScrollMinSize = new Size(Controls.Cast<Control>().Where(c => c.Visible && c.Dock == DockStyle.Left).Sum(c => c.Width), 0);
            base.OnLayout(e);
        }
    }

    public class RibbonBar : ItemBar {
        public bool AutoOverflowEnabled { get; set; }
        public bool ContainerControlProcessDialogKey { get; set; }
        public bool DragDropSupport { get; set; }
        public bool TitleVisible { get; set; }
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public ElementStyle BackgroundMouseOverStyle { get; } = new ElementStyle();
        public ElementStyle TitleStyle { get; } = new ElementStyle();
        public ElementStyle TitleStyleMouseOver { get; } = new ElementStyle();
        public RibbonBar() { strip.Layout += (s, e) => Built(); }
        // Widens the bar so that all its buttons fit, also when a button's text or visibility changes.
        internal override void Built() { if (Dock != DockStyle.Fill && Dock != DockStyle.Top && Dock != DockStyle.Bottom) Width = Math.Max(Width, strip.PreferredSize.Width + 4); }
    }

    public class ExpandableSplitter : Splitter {
        /// <summary>
        /// ExpandableControl and every colour property below are stored only: this is a plain
        /// Splitter with no expand button, while DotNetBar's ExpandableSplitter collapses and
        /// restores ExpandableControl when that button is clicked.
        /// </summary>
        public Control ExpandableControl { get; set; }
        public eSplitterStyle Style { get; set; }
        public Color BackColor2 { get; set; }
        public Color ExpandFillColor { get; set; }
        public Color ExpandLineColor { get; set; }
        public Color GripDarkColor { get; set; }
        public Color GripLightColor { get; set; }
        public Color HotBackColor { get; set; }
        public Color HotBackColor2 { get; set; }
        public Color HotExpandFillColor { get; set; }
        public Color HotExpandLineColor { get; set; }
        public Color HotGripDarkColor { get; set; }
        public Color HotGripLightColor { get; set; }
        public eColorSchemePart BackColor2SchemePart { get; set; }
        public eColorSchemePart BackColorSchemePart { get; set; }
        public eColorSchemePart ExpandFillColorSchemePart { get; set; }
        public eColorSchemePart ExpandLineColorSchemePart { get; set; }
        public eColorSchemePart GripDarkColorSchemePart { get; set; }
        public eColorSchemePart GripLightColorSchemePart { get; set; }
        public eColorSchemePart HotBackColor2SchemePart { get; set; }
        public eColorSchemePart HotBackColorSchemePart { get; set; }
        public eColorSchemePart HotExpandFillColorSchemePart { get; set; }
        public eColorSchemePart HotExpandLineColorSchemePart { get; set; }
        public eColorSchemePart HotGripDarkColorSchemePart { get; set; }
        public eColorSchemePart HotGripLightColorSchemePart { get; set; }
    }

    public class AdvPropertyGrid : PropertyGrid, ISupportInitialize {
        /// <summary>
        /// Stored only; the grid lines keep the LineColor of the WinForms PropertyGrid this class
        /// extends.
        /// </summary>
        public Color GridLinesColor { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevComponents.DotNetBar.Controls {
    public class ListViewEx : ListView {
        /// <summary>
        /// Border is stored only and never drawn, unlike DotNetBar's ListViewEx, which paints its
        /// border with this style.
        /// </summary>
        public ElementStyle Border { get; } = new ElementStyle();
        public Color DisabledBackColor { get; set; }
        // Mono can leave the column header under the item area (a handle made again, a hidden parent shown); showing the view anew raises it.
        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); Reshow(); }
        protected override void OnParentVisibleChanged(EventArgs e) { base.OnParentVisibleChanged(e); Reshow(); }
        void Reshow() {
            if (IsHandleCreated) BeginInvoke((Action)(() => { if (!IsDisposed && Visible && View == View.Details) { View = View.List; View = View.Details; } }));
        }
    }
    /// <summary>
    /// Adds nothing to DataGridView here, whereas DotNetBar's DataGridViewX draws the grid in its
    /// own style.
    /// </summary>
    public class DataGridViewX : DataGridView { }
}
