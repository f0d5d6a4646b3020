using Xunit;

namespace Game.Tests
{
    public class BuildTests
    {
        [Fact]
        public void StartRuns()
        {
            Assert.Equal(0, Run.Program.Main(new string[0]));
        }
    }
}
