using System.Reflection;

namespace Cymevio.Common.Reflection
{
    public class AssemblyInfo
    {
        private readonly Assembly assembly;

        public AssemblyInfo(Assembly assembly)
        {
            this.assembly = assembly;
        }

        public string AssemblyProduct => assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? "";

        public string AssemblyCopyright => assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? "";
    }
}
