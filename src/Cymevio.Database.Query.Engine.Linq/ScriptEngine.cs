/*
 * Runs C# LINQ scripts over a database's tables. The factory hands out a CSharpLinqEngine, which
 * generates a class __Script with one property per table (each calling a __load delegate) and a
 * __run method that wraps the script. It compiles the class in memory, sets __load by reflection
 * and invokes __run. ScriptLanguageManager.Run rebuilds the table list and then chooses the
 * loader. For MongoDB the loader is the provider's queryable per collection; for any other
 * database it is a per-run cache of DataTables read with the provider's select command. The value
 * the script returns is turned into a DataTable by ToTable.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.CSharp;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using Cymevio.Database.Provider.Mongo;

namespace Cymevio.Database.Query.Engine.Linq
{
    public enum ScriptEngineType { Linq }

    public enum ScriptLanguage { CSharp }

    public interface IScriptEngine
    {
        // Compiles script (an expression, or statements with a return) where each table is a member of type T named like it; load gives
        // its rows. The namespaces and assemblies of T, of its type arguments and of imports are open to the script.
        object Execute<T>(string script, IEnumerable<string> tables, Func<string, T> load, params Type[] imports);
    }

    /// <summary>
    /// Carries compile errors whose line and column count from the script's first line.
    /// </summary>
    public class ScriptException : Exception
    {
        public ScriptException(string message) : base(message) { }
    }

    public static class LinqEngineFactory
    {
        public static IScriptEngine CreateEngine(ScriptEngineType engineType, ScriptLanguage lang)
        {
            // Neither argument is consulted; every call gets a new C# engine.
            return new CSharpLinqEngine();
        }

        // C# through the framework's CodeDom compiler (mcs under Mono).
        private class CSharpLinqEngine : IScriptEngine
        {
            /// <summary>
            /// A single code provider, reused for every compile and for the identifier checks.
            /// </summary>
            readonly CSharpCodeProvider compiler = new CSharpCodeProvider();

            public object Execute<T>(string script, IEnumerable<string> tables, Func<string, T> load, params Type[] imports)
            {
                // The namespaces of these types become using directives and their assemblies
                // become references. A namespace that repeats a fixed using, such as System.Linq,
                // only raises a compiler warning, which the error filter below ignores.
                var types = imports.Concat(typeof(T).GetGenericArguments()).Append(typeof(T)).ToList();
                // The property and __load type are written with this C# name.
                string member = Name(typeof(T));
                var src = new StringBuilder("using System; using System.Collections.Generic; using System.Data; using System.Linq;"
                    + string.Concat(types.Select(t => t.Namespace).Distinct().Select(n => " using " + n + ";")) + "\npublic class __Script {\npublic Func<string, " + member + "> __load;\n");
                // When two table names map to the same identifier, only the first gets a property.
                var names = new HashSet<string>();
                foreach (string t in tables)
                {
                    // Non-word characters become underscores ("order-items" gives order_items). A
                    // leading digit gets a "_" prefix, and a keyword such as class becomes @class.
                    string id = Regex.Replace(t, @"\W", "_");
                    id = char.IsDigit(id[0]) ? "_" + id : compiler.IsValidIdentifier(id) ? id : "@" + id;
                    if (names.Add(id))
                        src.Append(member + " " + id + " { get { return __load(\"" + t.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"); } }\n");
                }
                // If the whole word "return" appears, the script is a statement body. Otherwise it
                // is an expression: trailing semicolons are trimmed and the text is wrapped in
                // "return ( ... );", so "from o in Orders select o;" becomes return (from o in
                // Orders select o).
                bool body = Regex.IsMatch(script, @"\breturn\b");
                src.Append("public object __run() {\n" + (body ? "" : "return (\n") + "#line 1\n" + (body ? script : script.Trim().TrimEnd(';'))
                    + "\n#line default\n" + (body ? "" : ");") + "\n}\n}\n");
                var refs = new List<string> { "System.dll", "System.Core.dll", "System.Data.dll", "System.Data.DataSetExtensions.dll", "System.Xml.dll" };
                // Assemblies of the involved types are referenced by full path, except those whose
                // file name is already in the base list.
                refs.AddRange(types.Select(t => t.Assembly.Location).Distinct().Where(f => !refs.Contains(System.IO.Path.GetFileName(f))));
                var result = compiler.CompileAssemblyFromSource(new CompilerParameters(refs.ToArray()) { GenerateInMemory = true }, src.ToString());
                // Warnings are ignored; only errors stop the run.
                var errors = result.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).ToList();
                if (errors.Count > 0)
                    throw new ScriptException(string.Join(Environment.NewLine, errors.Select(e => "Line " + e.Line + ", column " + e.Column + ": " + e.ErrorText)));
                var type = result.CompiledAssembly.GetType("__Script");
                object obj = Activator.CreateInstance(type);
                // __load has to be set before __run, because every table property calls it.
                type.GetField("__load").SetValue(obj, load);
                try
                {
                    return type.GetMethod("__run").Invoke(obj, null);
                }
                catch (System.Reflection.TargetInvocationException ex)
                {
                    // Rethrows the script's own exception, so the caller sees its message instead
                    // of the reflection wrapper's.
                    throw ex.InnerException;
                }
            }

            // The C# name of a type: IQueryable`1 of BsonDocument gives "System.Linq.IQueryable<MongoDB.Bson.BsonDocument>".
            static string Name(Type t)
            {
                // Recursion handles nested type arguments; non-generic types use their full name.
                return !t.IsGenericType ? t.FullName
                    : t.GetGenericTypeDefinition().FullName.Split('`')[0] + "<" + string.Join(", ", t.GetGenericArguments().Select(Name)) + ">";
            }
        }
    }

    // Runs scripts of one language over the tables of the provider's current database.
    public class ScriptLanguageManager
    {
        private readonly IScriptEngine engine;
        /// <summary>
        /// Rebuilt by Init on every Run.
        /// </summary>
        private List<DbObject> tables;

        public ScriptLanguageManager(DatabaseProvider provider, IScriptEngine engine, ScriptLanguage language)
        {
            // The language argument is not stored.
            Provider = provider;
            this.engine = engine;
        }

        public DatabaseProvider Provider { get; }

        public void Init()
        {
            // The list is rebuilt from the provider's current database on every Run. For providers
            // other than MongoDB, only entries of type DbTable are kept.
            Provider.LoadTableList(false);
            // MongoDB keeps its collections where other databases keep tables.
            tables = Provider is MongoProvider ? Provider.CurrentDatabase[DbObjectType.Collection].ToList()
                : Provider.CurrentDatabase[DbObjectType.Table].OfType<DbTable>().ToList<DbObject>();
        }

        // The script's value as a table; each table it names is read once, when first used. A MongoDB collection is the driver's
        // queryable of its documents, so LINQ over it runs on the server.
        public DataTable Run(string script)
        {
            // Rereading the list on every run picks up a change of current database between runs.
            Init();
            var mongo = Provider as MongoProvider;
            if (mongo != null)
            {
                // T is the return type of mongo.Queryable. The two imports bring the MongoDB
                // driver and its LINQ namespaces and assemblies into the script.
                return ToTable(engine.Execute(script, tables.Select(t => t.Name), mongo.Queryable, typeof(IMongoDatabase), typeof(MongoQueryable)));
            }
            // The cache lasts for one Run: a table used twice in a script is queried once, and the
            // next Run reads it again.
            var loaded = new Dictionary<string, DataTable>();
            Func<string, DataTable> load = name => {
                DataTable dt;
                if (!loaded.TryGetValue(name, out dt))
                {
                    // The name always comes from a generated property, so it matches an entry in
                    // tables.
                    loaded[name] = dt = Provider.ExecuteQuery(Provider.GetSelectCmd(name, tables.First(x => x.Name == name)));
                    // Naming the table lets row results keep the name through Clone in ToTable.
                    dt.TableName = name;
                }
                return dt;
            };
            // T is DataTable here, so each table property in the script is a DataTable.
            return ToTable(engine.Execute(script, tables.Select(t => t.Name), load));
        }

        // Rows keep their table's columns, documents a column per field; other objects give a column per public property, plain values
        // one "Value" column.
        static DataTable ToTable(object value)
        {
            var table = value as DataTable;
            // A DataTable result is returned as it is, without copying.
            if (table != null) return table;
            var doc = value as BsonDocument;
            // A single document becomes a one-row table.
            if (doc != null) return MongoCommand.ToTable(new[] { doc });
            var e = value as IEnumerable;
            // A string is IEnumerable of chars, so it is excluded and treated as one value; any
            // other non-enumerable value becomes a one-item list.
            var items = e != null && !(value is string) ? e.Cast<object>().ToList() : new List<object> { value };
            if (items.Count > 0 && items.All(x => x is DataRow))
            {
                var rows = items.Cast<DataRow>().ToList();
                // Clone copies the schema of the first row's table; ImportRow then copies each
                // row's values into it.
                var copy = rows[0].Table.Clone();
                rows.ForEach(copy.ImportRow);
                return copy;
            }
            if (items.Count > 0 && items.All(x => x is BsonDocument))
            {
                // Only a non-empty sequence of nothing but documents gets here.
                return MongoCommand.ToTable(items.Cast<BsonDocument>());
            }
            var dt = new DataTable("Result");
            var first = items.FirstOrDefault(x => x != null);
            // Columns come from the first non-null item. Primitives, strings, DateTime and decimal
            // (TypeCode other than Object) have none and so fall to the Value column, and indexers
            // are skipped. select new { o.Id, o.Name } gives the columns Id and Name.
            var props = first == null || Type.GetTypeCode(first.GetType()) != TypeCode.Object ? new System.Reflection.PropertyInfo[0]
                : first.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0).ToArray();
            if (props.Length == 0)
            {
                dt.Columns.Add("Value", typeof(object));
                items.ForEach(x => dt.Rows.Add(Cell(x)));
            }
            else
            {
                // Columns are typed object so that values of any type fit.
                foreach (var p in props) dt.Columns.Add(p.Name, typeof(object));
                // A null item adds a row of nulls.
                items.ForEach(x => dt.Rows.Add(props.Select(p => x == null ? null : Cell(p.GetValue(x))).ToArray()));
            }
            return dt;
        }

        static object Cell(object x)
        {
            var v = x as BsonValue;
            // BSON values go through MongoCommand.Value; anything else is stored unchanged.
            return v != null ? MongoCommand.Value(v) : x;
        }
    }
}
