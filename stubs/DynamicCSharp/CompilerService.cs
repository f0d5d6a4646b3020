// Stand-in for the Dynamic C# package, written from this project's callers.

namespace DynamicCSharp.Compiler
{
    /// <summary>The domain's compiler. Nothing in this project compiles source, so it holds nothing.</summary>
    public class CompilerService
    {
    }
}
