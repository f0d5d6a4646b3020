// Stand-in for the Dynamic C# package, written from this project's callers.
using System;

namespace DynamicCSharp
{
    public class ScriptType
    {
        internal ScriptType(Type type) { RawType = type; }

        public Type RawType { get; }
    }
}
