using Xunit;
using static Pounce.Tests.Harness;

namespace Pounce.Tests
{
    public class MenuTests
    {
        [Fact]
        public void MainMenuStarts()
        {
            Boot();
            Run("wait 1");
            Assert.Equal("MainMenu", Scene);
            Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<Cat>().Length);
        }
    }
}
