/*
 * Compiles asynchronously through the domain's compiler service and, once finalized successfully,
 * loads the resulting assembly into that domain.
 */
using System;

namespace DynamicCSharp
{
	public class AsyncCompileLoadOperation : Compiler.AsyncCompileOperation
	{
		private ScriptDomain domain;
		private ScriptAssembly loadedAssembly;

		public ScriptType MainType
		{
			get { return loadedAssembly.MainType; }
		}
		public ScriptAssembly LoadedAssembly
		{
			get { return loadedAssembly; }
		}

		internal AsyncCompileLoadOperation(ScriptDomain domain, Func<bool> asyncCallback) : base(domain.CompilerService, asyncCallback)
		{
			this.domain = domain;
		}

		protected override void DoSyncFinalize()
		{
			base.DoSyncFinalize();

			// Only a successful compile loads an assembly; otherwise LoadedAssembly stays null.
			if (IsSuccessful)
				loadedAssembly = domain.LoadAssembly(assemblyData);
		}
	}
}
