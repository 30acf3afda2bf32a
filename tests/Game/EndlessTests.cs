/*
 * Endless mode: floors from 19 on are generated (distribution and map) and their stairs lead on;
 * the generated distribution's rules; and the floor numbers the game shows.
 */
using System;
using System.Linq;
using Xunit;
using ZomDataTypes;
using ZomLib;
using ZomLib.Level.Props;

namespace ZomTests.Game
{
    /// <summary>
    /// Part of the xUnit "Game" collection: it shares the GameFixture instance and does not run in
    /// parallel with the other tests in that collection.
    /// </summary>
    [Collection("Game")]
    public class EndlessTests
    {
        private readonly GameFixture fixture;

        public EndlessTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void EndlessFloorIsGeneratedAndItsDownStairLeadsToTheNext()
        {
            // Floor 19 is the first generated floor, and it carries no level script.
            var scene = EndGameTests.LoadSave(fixture, "EndlessRunner", 19);
            Assert.Equal(19, SceneManager.Instance.FloorNumber);
            Assert.Null(scene.LevelScript);
            var stair = scene.Map.PropList.OfType<Stair>().Single(s => s.stairType == Stair.StairType.Down);

            stair.Activate(scene.Player);
            // Waits until the scene has changed and the loading screen has gone, for up to 3000
            // frames.
            Assert.True(fixture.FramesUntil(() => SceneManager.Instance.CurrentScene != scene && fixture.Screen<GameStateManagement.LoadingScreen>() == null, 3000));
            Assert.Equal(20, SceneManager.Instance.FloorNumber);
            Assert.Contains(SceneManager.Instance.CurrentScene.Map.PropList, p => p is Stair && ((Stair)p).stairType == Stair.StairType.Down);
            // Taking the stair saves the character on the new floor.
            Assert.True(SaveManager.Instance.LoadPlayer("EndlessRunner", out PlayerSaveData saved));
            Assert.Equal(20, saved.CurrentFloor);
        }

        /// <summary>
        /// Subclasses SceneManager to set its rand field to a seeded Random and call
        /// GenerateEndlessLevelDistribution directly, so each distribution can be rebuilt from a
        /// known seed.
        /// </summary>
        private class Probe : SceneManager
        {
            public LevelDistribution Generate(int floor, int seed)
            {
                rand = new Random(seed);
                return GenerateEndlessLevelDistribution(floor);
            }
        }

        [Fact]
        public void EndlessDistributionBudgetRisesToItsCapAndThemesVary()
        {
            var probe = new Probe();
            // The budget is 100 per floor up to a cap of 3000: floor 19 gives 1900, 24 gives 2400,
            // 30 reaches 3000 and 60 stays there.
            Assert.Equal(1900, probe.Generate(19, 1).Budget);
            Assert.Equal(2400, probe.Generate(24, 1).Budget);
            Assert.Equal(3000, probe.Generate(30, 1).Budget);
            Assert.Equal(3000, probe.Generate(60, 1).Budget);

            // Sixty seeds, with the floor cycling through 19 to 23.
            var dists = Enumerable.Range(0, 60).Select(seed => probe.Generate(19 + seed % 5, seed)).ToList();
            // Across these distributions the themes are exactly Lab, Dungeon and Office.
            Assert.Equal(new[] { ThemeEnum.Lab, ThemeEnum.Dungeon, ThemeEnum.Office }.OrderBy(t => t), dists.Select(d => d.Theme).Distinct().OrderBy(t => t));
            Assert.All(dists, d =>
            {
                Assert.InRange(d.Width, 16, 40);
                Assert.Equal("GenerateRandomMap", d.MapLoaderFunctionName);
                Assert.Empty(d.BossTemplates);
                Assert.Matches("^(lab|dungeon|office)Template_(small|large)\\.txt$", d.RoomTemplateFileName);
            });
        }

        [Fact]
        public void FloorNumbersCountDownSkipThirteenAndGoIntoTheBasement()
        {
            var sm = SceneManager.Instance;
            // Floor 0 shows as "20", 6 as "14", 7 as "12" (13 is skipped), 18 as "1", then 19 as
            // "B0" and 20 as "B1".
            Assert.Equal(new[] { "20", "14", "12", "1", "B0", "B1" }, new[] { 0, 6, 7, 18, 19, 20 }.Select(sm.ConvertFloorForDisplay));
            Assert.False(sm.IsEndlessMode(18));
            Assert.True(sm.IsEndlessMode(19));
        }
    }
}
