// Stand-in for the Unity engine, written from this project's callers.
using System;

namespace UnityEngine.Assertions
{
    /// <summary>
    /// Assertions here run in every build, unlike Unity, which compiles Assert calls only into the
    /// editor and development builds.
    /// </summary>
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) throw new AssertionException("Value was False", message);
        }

        public static void IsNotNull(object value, string message = null)
        {
            if (value == null || value is Object o && !o) throw new AssertionException("Value was Null", message);
        }
    }

    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : userMessage + "\n" + message) { }
    }
}
