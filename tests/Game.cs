using System;
using System.IO;
using System.Threading.Tasks;
using MelonLoader;
using MIROVIA;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MIROVIA.Tests
{
    /// <summary>A new game in its own game folder, the mod started by the host with an ini of ours.</summary>
    static class Game
    {
        /// <summary>Writes the ini (lines given first win over the test defaults) into a new game folder.</summary>
        public static void WriteIni(string ini)
        {
            // A new folder for each game, so no ini or files from an earlier test stay behind.
            var dir = Path.Combine(Path.GetTempPath(), "mirovia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Mods"));
            File.WriteAllText(Path.Combine(dir, "Mods", "PELVAVELConfig.ini"), ini);
            // The mod finds its ini through GameDirectory.
            MelonUtils.GameDirectory = dir;
        }

        /// <summary>Starts a new game (a new process as far as the mod knows) in the current game folder.</summary>
        public static void Restart()
        {
            // These statics outlive a game in the test process. Resetting them stands in for a new
            // process. Tests run one at a time because they share them.
            Global.ChildrenDatas = null;
            Global.PlayerMsgs = null;
            Global.AbortionUnits = null;
            Global.IsOffTrains = false;
            Global.UnitA = Global.UnitB = null;
            Host.Build();
            Host.Start();
        }

        public static void Start(string ini = "")
        {
            // The defaults are appended after the test's lines, so the test's keys come first.
            // PR=100 and TwinsPR=0 make each pregnancy give exactly one child, and the short
            // months keep tests quick.
            WriteIni(ini + "\n[OnOff]\nIsEnableChildren=true\nIsEnableTownMarketBuy=true\n[PR]\nPR=100\nTwinsPR=0\nFaceInherit=100\n[Logic]\nBrithMonth=2\nGrowUPMonth=3\n");
            Restart();
        }

        public static WorldUnitBase Unit(string name) => Host.Unit(name);

        /// <summary>Runs the action; false if it has not ended within five seconds (it hangs).</summary>
        public static async Task<bool> Ends(Action action)
        {
            var task = Task.Run(action);
            // After 5000 ms the action counts as hung. Its task keeps running in the background.
            if (await Task.WhenAny(task, Task.Delay(5000)) != task) return false;
            // Awaiting the finished task rethrows any exception from the action.
            await task;
            return true;
        }
    }
}
