using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class Smoke
    {
        [Fact]
        public void Boots()
        {
            var game = new Session();
            string screen = game.Do("screen");
            Assert.Contains("Lvl 0", screen);
        }
    }
}
