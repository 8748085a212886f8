/*
 * Loads the mod with an ini that sets only a few keys and checks that those keys are read while
 * the rest take defaults. It also checks that event handlers register only when the second scene
 * loads, with no duplicates after a reload.
 */
using MelonLoader;
using Xunit;

namespace MIROVIA.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartReadsTheIniAndRegistersTheHandlersOnTheSecondScene()
        {
            Game.WriteIni("[PR]\nPR=55\n[Props]\nContraceptiveID=20001,20002\n[OnOff]\nIsEnableChildren=true\n");
            g.NewGame();
            MelonHandler.LoadMod(typeof(HTMain).Assembly);

            Assert.Equal(55, Config.PR);
            Assert.Equal("20001,20002", Config.ContraceptiveID);
            Assert.True(Config.IsEnableChildren);
            Assert.False(Config.IsEnableTownMarketBuy);
            // Keys missing from the ini keep their defaults, such as TwinsPR 20 and GrowUPMonth
            // 192.
            Assert.Equal(20, Config.TwinsPR);
            Assert.Equal(192, Config.GrowUPMonth);
            Assert.Equal(1249367195, Config.BrithTipsID);

            MelonHandler.OnSceneWasLoaded(0, "Title");
            Assert.Empty(g.events.allEvents);
            MelonHandler.OnSceneWasLoaded(1, "World");
            Assert.Equal(new[] { "OneOpenUIEnd_MapMain", "SaveData", "WorldRunEnd" }, g.events.allEvents.Keys);
            // Loading both scenes again still leaves a single handler per event.
            MelonHandler.OnSceneWasLoaded(0, "Title");
            MelonHandler.OnSceneWasLoaded(1, "World");
            Assert.All(g.events.allEvents.Values, calls => Assert.Single(calls));
        }
    }
}
