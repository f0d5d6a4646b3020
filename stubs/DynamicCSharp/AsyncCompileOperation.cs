// Stand-in for the Dynamic C# package, written from this project's callers.
using System;

namespace DynamicCSharp.Compiler
{
    /// <summary>A compile done by its callback, which answers whether it succeeded; finalizing runs it.</summary>
    public class AsyncCompileOperation
    {
        protected readonly CompilerService compiler;
        readonly Func<bool> asyncCallback;

        /// <summary>The compiled assembly's bytes, as LoadAssembly takes them.</summary>
        protected byte[] assemblyData;

        protected AsyncCompileOperation(CompilerService compiler, Func<bool> asyncCallback)
        {
            this.compiler = compiler;
            this.asyncCallback = asyncCallback;
        }

        public bool IsSuccessful { get; private set; }

        protected virtual void DoSyncFinalize()
        {
            IsSuccessful = asyncCallback();
        }
    }
}
