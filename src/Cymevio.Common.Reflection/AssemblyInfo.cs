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

        public string AssemblyProduct
        {
            get
            {
                var attribute = assembly.GetCustomAttribute<AssemblyProductAttribute>();
                return (attribute == null ? null : attribute.Product) ?? "";
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                var attribute = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>();
                return (attribute == null ? null : attribute.Copyright) ?? "";
            }
        }
    }
}
