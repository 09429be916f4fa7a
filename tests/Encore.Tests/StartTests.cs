/*
 * Runs the example program twice on one fresh data folder and checks its text output: the first
 * run must pass the startup states in order, open the level one screen, build a level and create
 * player data, while the second must reuse that data.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Encore.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartReachesTheMainMenuWithLevelOneBuilt()
        {
            var data = ExampleRunner.NewDataFolder();
            var first = ExampleRunner.Run(data, "frames 300", "screen", "quit");

            var chain = new[] { "_AALoadDone", "_ConfigDone", "_GameSingletonDone", "MainMenu" }
                .Select(s => first.IndexOf("Fsm OnActivate: " + s)).ToArray();
            Assert.All(chain, i => Assert.True(i >= 0, first));
            Assert.Equal(chain.OrderBy(i => i), chain);
            Assert.Contains("panel UI_Loading Closed", first);
            Assert.Contains("panel UI_Process Showed", first);
            Assert.Contains("Text UI/Dynamic/UI_Process/Mid \"LEVEL 1\"", first);
            // Start piece, at least one fragment, finish piece; a score need of at least 20.
            var state = Regex.Match(first, @"state MainMenu level 1 pieces (\d+) scoreNeed (\d+)");
            Assert.True(state.Success, first);
            Assert.True(int.Parse(state.Groups[1].Value) >= 3 && int.Parse(state.Groups[2].Value) >= 20, state.Value);
            Assert.DoesNotContain("Exception", first);
            Assert.Contains("New Data  ETModel.Common.PlayerData", first);

            // A second start reads back the player data the first one saved.
            var second = ExampleRunner.Run(data, "frames 300", "screen", "quit");
            Assert.DoesNotContain("New Data  ETModel.Common.PlayerData", second);
            Assert.Contains("state MainMenu level 1", second);
            // Deleted only when every assertion passes, so a failing run leaves its folder behind.
            Directory.Delete(data, true);
        }
    }
}
