using System;
using Cymevio.Database.Main;
using Cymevio.Database.Query.Engine.Linq;

namespace Cymevio.Database.Query.Editor
{
    // C# LINQ over the current database's tables as DataTables, through the main window's script engine.
    public class LinqToDSQueryControl : BaseScriptEditor
    {
        public LinqToDSQueryControl()
        {
            AddRunPane();
        }

        protected override string FileExt
        {
            get { return ".cs"; }
        }

        protected override string ProjectExt
        {
            get { return ".ldscs"; }
        }

        protected override string Execute(string script)
        {
            var frame = (MainFrame)parentForm;
            if (frame.queryEngine == null || frame.queryEngine.Provider != provider)
            {
                frame.InitScriptEngine(ScriptEngineType.Linq, ScriptLanguage.CSharp, true);
            }
            var table = frame.queryEngine.Run(script);
            ShowResult(table, "Result");
            return table.Rows.Count + " row(s).";
        }
    }

    // C# LINQ over the current MongoDB database's collections, each the driver's queryable of its documents; runs as LINQ to DataSet does.
    public class LinqToMongoDBControl : LinqToDSQueryControl
    {
        protected override string FileExt
        {
            get { return ".csLMonscript"; }
        }

        protected override string ProjectExt
        {
            get { return ".lmoncs"; }
        }
    }

    // No Entity Framework provider can be had for the databases served here: scripts edit and save, but do not run.
    public class LinqToEFQueryControl : BaseScriptEditor
    {
        public LinqToEFQueryControl()
        {
            AddRunPane();
        }

        protected override string FileExt
        {
            get { return ".csLEFscript"; }
        }

        protected override string ProjectExt
        {
            get { return ".lefcs"; }
        }

        protected override string Execute(string script)
        {
            throw new NotSupportedException("No Entity Framework provider is available for the " + provider.ProviderType + " database " + provider.CurrentDatabaseName + ".");
        }
    }
}
