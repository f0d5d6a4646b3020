// Stand-in for the Dynamic C# package, written from this project's callers.
using System.IO;
using System.Runtime.Loader;
using DynamicCSharp.Compiler;

namespace DynamicCSharp
{
    /// <summary>Assemblies loaded into a domain share one load context of its name.</summary>
    public class ScriptDomain
    {
        readonly AssemblyLoadContext context;

        ScriptDomain(string name, bool initCompiler)
        {
            context = new AssemblyLoadContext(name);
            if (initCompiler) CompilerService = new CompilerService();
        }

        /// <summary>Null unless the domain was created with its compiler.</summary>
        public CompilerService CompilerService { get; }

        public static ScriptDomain CreateDomain(string domainName, bool initCompiler) => new ScriptDomain(domainName, initCompiler);

        /// <summary>Loads an assembly from its bytes with .NET's loader.</summary>
        public ScriptAssembly LoadAssembly(byte[] assemblyData) => new ScriptAssembly(context.LoadFromStream(new MemoryStream(assemblyData)));
    }
}
