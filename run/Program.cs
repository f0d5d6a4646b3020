using System;

namespace Run
{
    /// <summary>The start: does Unity's part (builds the boot scene, runs frames, reads typed commands).</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("nothing to start yet");
            return 0;
        }
    }
}
