namespace Cymevio.Database.Main.Visualizer
{
    // The four *DataView values are the views WorkbenchManager builds; every caller name is an alias of one of them.
    public enum DataViewType
    {
        DefaultDataView = 0,
        SuperDataView = 1,
        TreeDataView = 2,
        TreeSuperDataView = 3,
        Default = DefaultDataView,
        UseExisting = DefaultDataView,
        Table = DefaultDataView,
        TableViewer = DefaultDataView,
        Edit = DefaultDataView,
        NewWindow = SuperDataView,
        AGrid = SuperDataView,
        Tree = TreeDataView,
        JsonViewer = TreeDataView
    }
}
