// Stand-in for DevComponents DotNetBar written for this project: forms, components, enums and event types.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar.Metro.ColorTables;

namespace DevComponents.DotNetBar {
    public class RibbonForm : Form {
        public bool EnableGlass { get; set; }
        public RibbonControl RibbonControl {
            get { foreach (Control c in Controls) if (c is RibbonControl r) return r; return null; }
        }
    }
    public class Office2007RibbonForm : RibbonForm { }
    public class Office2007Form : Form { }

    public class StyleManager : Component {
        public StyleManager() { }
        public StyleManager(IContainer container) { container?.Add(this); }
        public eStyle ManagerStyle { get => Style; set => Style = value; }
        public MetroColorGeneratorParameters MetroColorParameters { get => MetroColorGeneratorParameters; set => MetroColorGeneratorParameters = value; }
        public static eStyle Style { get; set; } = eStyle.Office2007Blue;
        static MetroColorGeneratorParameters metro = Metro.ColorTables.MetroColorGeneratorParameters.Default;
        public static Color ColorTint { get; set; }
        // Metro styles are coloured by these parameters; their base colour also becomes ColorTint, the colour a program saves.
        public static MetroColorGeneratorParameters MetroColorGeneratorParameters { get => metro; set { metro = value; ColorTint = value.BaseColor; } }
        public static void ChangeStyle(eStyle style, Color tint) {
            Style = style;
            if (IsMetro(style)) metro = tint.IsEmpty ? Metro.ColorTables.MetroColorGeneratorParameters.Default : new MetroColorGeneratorParameters(Color.White, tint);
            ColorTint = tint;
        }
        public static bool IsMetro(eStyle style) => style >= eStyle.Metro;
    }

    public static class MessageBoxEx {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(owner, text, caption, buttons, icon);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
        public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);
    }

    public interface ICommandSource {
        object CommandParameter { get; }
    }

    public class Command : Component {
        public Command() { }
        public Command(IContainer container) { container?.Add(this); }
        public string Name { get; set; }
        public bool Checked { get; set; }
        public event EventHandler Executed;
        internal void Execute(object source) => Executed?.Invoke(source, EventArgs.Empty);
    }

    public class DotNetBarManager : Component {
        public delegate void DockTabChangeEventHandler(object sender, DockTabChangeEventArgs e);
        public delegate void BarClosingEventHandler(object sender, BarClosingEventArgs e);
        DockSite top, bottom, left, right, fill, ttop, tbottom, tleft, tright;
        public DotNetBarManager() { }
        public DotNetBarManager(IContainer container) { container?.Add(this); }
        public List<eShortcut> AutoDispatchShortcuts { get; } = new List<eShortcut>();
        public DockSite TopDockSite { get => top; set => top = Attach(value, DockStyle.Top); }
        public DockSite BottomDockSite { get => bottom; set => bottom = Attach(value, DockStyle.Bottom); }
        public DockSite LeftDockSite { get => left; set => left = Attach(value, DockStyle.Left); }
        public DockSite RightDockSite { get => right; set => right = Attach(value, DockStyle.Right); }
        public DockSite FillDockSite { get => fill; set => fill = Attach(value, DockStyle.Fill); }
        public DockSite ToolbarTopDockSite { get => ttop; set => ttop = Attach(value, DockStyle.Top); }
        public DockSite ToolbarBottomDockSite { get => tbottom; set => tbottom = Attach(value, DockStyle.Bottom); }
        public DockSite ToolbarLeftDockSite { get => tleft; set => tleft = Attach(value, DockStyle.Left); }
        public DockSite ToolbarRightDockSite { get => tright; set => tright = Attach(value, DockStyle.Right); }
        public bool EnableFullSizeDock { get; set; }
        public string LicenseKey { get; set; }
        public Form ParentForm { get; set; }
        public eDotNetBarStyle Style { get; set; }
        public event DockTabChangeEventHandler DockTabChange;
        public event BarClosingEventHandler BarClosing;
        DockSite Attach(DockSite s, DockStyle dock) {
            if (s != null) { s.Manager = this; s.Dock = dock; }
            return s;
        }
        internal void OnDockTabChange(Bar bar, DockTabChangeEventArgs e) => DockTabChange?.Invoke(bar, e);
    }

    public class ElementStyle : Component {
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color BorderColor { get; set; }
        public Color TextColor { get; set; }
        public int BackColorGradientAngle { get; set; }
        public eStyleBorderType BorderBottom { get; set; }
        public eStyleBorderType BorderLeft { get; set; }
        public eStyleBorderType BorderRight { get; set; }
        public eStyleBorderType BorderTop { get; set; }
        public int BorderBottomWidth { get; set; }
        public int BorderLeftWidth { get; set; }
        public int BorderRightWidth { get; set; }
        public int BorderTopWidth { get; set; }
        public string Class { get; set; }
        public int CornerDiameter { get; set; }
        public eCornerType CornerType { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public int PaddingBottom { get; set; }
        public int PaddingLeft { get; set; }
        public int PaddingRight { get; set; }
        public int PaddingTop { get; set; }
    }

    public class DockTabChangeEventArgs : EventArgs {
        public DockTabChangeEventArgs(BaseItem oldTab, BaseItem newTab) { OldTab = oldTab; NewTab = newTab; }
        public BaseItem OldTab { get; }
        public BaseItem NewTab { get; }
    }
    public delegate void DockTabClosingEventHandler(object sender, DockTabClosingEventArgs e);
    public class DockTabClosingEventArgs : EventArgs {
        public DockTabClosingEventArgs(DockContainerItem item) { DockContainerItem = item; }
        public DockContainerItem DockContainerItem { get; }
        public bool Cancel { get; set; }
        public bool RemoveDockTab { get; set; }
    }
    public class BarClosingEventArgs : EventArgs {
        public bool Cancel { get; set; }
    }
    public delegate void ColorPreviewEventHandler(object sender, ColorPreviewEventArgs e);
    public class ColorPreviewEventArgs : EventArgs {
        public ColorPreviewEventArgs(Color color) { Color = color; }
        public Color Color { get; }
    }

    // Order matters: IsMetro is true from Metro on.
    public enum eStyle { Office2007Blue, Office2007Silver, Office2007Black, Office2007VistaGlass, Office2010Silver, Office2010Blue, Office2010Black,
        Windows7Blue, VisualStudio2010Blue, Metro, OfficeMobile2014, VisualStudio2012Light, Office2016Black }
    public enum eDotNetBarStyle { Office2000, Office2003, VS2005, Office2007, Office2010, StyleManagerControlled, Office2010VisualStudio }
    public enum eTabStripStyle { Metro, RoundHeader, OneNote, VS2005Document }
    public enum eColorSchemePart { None, PanelBackground, PanelBackground2, PanelBorder, PanelText, ItemText, ItemBackground2, ItemPressedBackground, ItemPressedBackground2, BarBackground }
    public enum eBarType { Toolbar, StatusBar, DockSiteDocumentBar }
    public enum eBorderType { None, SingleLine, Etched }
    public enum eBarImageSize { Default, Large }
    public enum eItemAlignment { Near, Far }
    public enum eShortcut { None, F1, CtrlA, CtrlC, CtrlV, CtrlX, CtrlY, CtrlZ, Del, Ins }
    public enum eBackgroundImagePosition { Stretch, BottomRight }
    public enum eOrientation { Horizontal, Vertical }
    public enum eTabStripAlignment { Top, Bottom }
    public enum eLayoutType { Toolbar, DockContainer }
    public enum eGrabHandleStyle { None, Caption }
    public enum eHotTrackingStyle { Default, Standard }
    public enum eButtonStyle { Default, ImageAndText }
    public enum eImagePosition { Left, Top }
    public enum eCornerType { Inherit, Square }
    public enum eBorderSide { None, Bottom }
    public enum eStyleBorderType { None, Solid }
    public enum eSplitterStyle { Mozilla, Style2007 }
}

namespace DevComponents.DotNetBar.Rendering {
    public enum eOffice2010ColorScheme { Blue, Silver, Black, VistaGlass }
}

namespace DevComponents.DotNetBar.Metro.ColorTables {
    public class MetroColorGeneratorParameters {
        public MetroColorGeneratorParameters(Color canvasColor, Color baseColor) { CanvasColor = canvasColor; BaseColor = baseColor; }
        public Color CanvasColor { get; }
        public Color BaseColor { get; }
        public static MetroColorGeneratorParameters DarkBlue { get; } = new MetroColorGeneratorParameters(Color.White, Color.FromArgb(43, 87, 154));
        public static MetroColorGeneratorParameters Default { get; } = new MetroColorGeneratorParameters(Color.White, Color.FromArgb(0, 114, 198));
    }
}

// Namespaces the program imports without using anything from them.
namespace DevComponents.DotNetBar.Validator { internal class Placeholder { } }
namespace DevComponents.Editors { internal class Placeholder { } }
namespace DevComponents.Editors.Interop { internal class Placeholder { } }
namespace DevComponents.Tree { internal class Placeholder { } }
