/*
 * Declares operations for showing data, reports and properties, loading database object categories
 * under a parent, opening workbench and query editors, adding or dropping database objects, and
 * marking the project as changed. The generic members and their Type-taking counterparts are
 * parallel ways to open the same kinds of controls.
 */
using System;
using System.Data;
using System.Drawing;
using Cymevio.Common.Framework.Controls;
using Cymevio.Database.Main.Visualizer;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;

namespace Cymevio.Database.Main.Service
{
    public interface IMainService
    {
        void SelectData(string name, DataViewType gridView, DbObject dbData);
        void ShowProperties(string proType, object obj, string name);
        void ShowReport(object obj, object hintobj);
        void ShowReport(DataTable dt, string title);
        void PopulateDbObjects(DbObjectCategory category, DbObject parent, bool refresh);
        /// <summary>
        /// The generic form names the control type through T and returns it as T; the Type form
        /// takes the type as an argument and returns a BaseWorkControl.
        /// </summary>
        T AddWorkbenchControl<T>(DatabaseProvider provider, Image img, string name, string title, bool canAddMore, object hint) where T : class;
        BaseWorkControl AddWorkbenchControl(Type editorType, DatabaseProvider provider, Image img, string name, string title, bool canAddMore, object hint);
        /// <summary>
        /// Unlike the Type-taking overload below, this form takes no file path and returns nothing.
        /// </summary>
        void AddQueryControl<T>(Image img, string queryType, string title, string content) where T : class;
        BaseWorkControl AddQueryControl(Type controlType, string queryType, string title, string filePath, string content, Image img);
        bool DropDbObject(DbObject dbobj);
        bool AddDbObject(DbObject dbobj);
        void AddSqlQueryEditor(string sqlCmd);
        void EditView(DbView viewData);
        void SelectProcedure(string procedureName);
        void AddJsonQueryEditor(string sqlCmd);
        void ProjectChanged(bool isChanged);
        void ShowHelp(string helpId);
    }

    // Marker interfaces: no member is called through them.
    public interface IDataService { }

    public interface IService { }
}
