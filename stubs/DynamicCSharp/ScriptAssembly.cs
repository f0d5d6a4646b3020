// Stand-in for the Dynamic C# package, written from this project's callers.
using System.Linq;
using System.Reflection;

namespace DynamicCSharp
{
    public class ScriptAssembly
    {
        readonly Assembly assembly;

        internal ScriptAssembly(Assembly assembly) { this.assembly = assembly; }

        /// <summary>The first public type of the assembly, or null if it has none.</summary>
        public ScriptType MainType => assembly.GetExportedTypes().FirstOrDefault() is System.Type type ? new ScriptType(type) : null;
    }
}
