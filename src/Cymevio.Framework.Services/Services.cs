/*
 * Interfaces the application's parts use to reach shared services. IFrameworkServiceProvider hands
 * out the others by type through GetService<T>, as the search tabs do to get IFileSystem. The
 * others cover message dialogs, progress display, reports, the query builder and project file
 * storage addressed by folder and name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace Cymevio.Framework.Services
{
    public interface IMessageService
    {
        void ShowErrorDialog(string msg);
        void ShowErrorDialog(Exception exp);
        void ShowErrorDialog(string msg, Exception exp);
        void ShowErrorDialog(Form parent, string msg, Exception exp);
        void ShowWarningDialog(string msg);
        void ShowWarningDialog(string msg, string reason);
        void ShowInfoDialog(string msg);
        /// <summary>
        /// Returns the dialog result, so the caller branches on the user's answer.
        /// </summary>
        DialogResult ShowQuestionDialog(string msg);
    }

    public interface IApplicationService
    {
        bool CheckFreeVersion();
        string FormatDataViewTitle(string name);
        void ShowQueryBuilder(IFrameworkServiceProvider ifsp);
    }

    public interface IReportService
    {
        void ShowReport(DataSet data, bool addTitle);
    }

    // Callers pass null; no members are used.
    public interface IProgressService { }

    public interface IProgressBarService
    {
        void Start(IProgressService cancelService, string title, string msg, Form parent);
        void Show(IProgressService cancelService, string title, string msg, Control parent);
        void Start(IProgressService cancelService, string title, string msg);
        void StatusInfo(int step, string msg);
        void Stop();
        void Close();
    }

    public interface IFrameworkServiceProvider
    {
        T GetService<T>() where T : class;
        T GetSettings<T>() where T : class;
        /// <summary>
        /// This overload returns the settings as name/value text pairs.
        /// </summary>
        Dictionary<string, string> GetSettings();
    }

    public interface IStorageService { }

    public interface IFileSystem
    {
        List<string> GetFiles(string folder, string ext);
        void OpenFile(string folder, string fileName);
        Stream Open(string folder, string fileName);
        string Save<T>(string folder, string fileName, string filter, object data);
        /// <summary>
        /// The search tabs use this overload to write a serialised tab under the folder and file
        /// name.
        /// </summary>
        string Save(string folder, string fileName, Stream data);
        string Save(string folder, string filePath, string filter, Stream data);
        bool Save(string folder, string fileName, string content);
    }
}
