using Cymevio.Database.Provider;

namespace Cymevio.Database.Query.Engine.Linq
{
    public enum ScriptEngineType { Linq }

    public enum ScriptLanguage { CSharp }

    public interface IScriptEngine { }

    public static class LinqEngineFactory
    {
        public static IScriptEngine CreateEngine(ScriptEngineType engineType, ScriptLanguage lang)
        {
            return new LinqEngine { EngineType = engineType, Language = lang };
        }

        private class LinqEngine : IScriptEngine
        {
            public ScriptEngineType EngineType;
            public ScriptLanguage Language;
        }
    }

    // Binds a script engine and its language to the current provider; Init may be deferred.
    public class ScriptLanguageManager
    {
        private readonly DatabaseProvider provider;
        private readonly IScriptEngine engine;
        private readonly ScriptLanguage language;
        private bool initialized;

        public ScriptLanguageManager(DatabaseProvider provider, IScriptEngine engine, ScriptLanguage language)
        {
            this.provider = provider;
            this.engine = engine;
            this.language = language;
        }

        public void Init()
        {
            initialized = engine != null;
        }
    }
}
