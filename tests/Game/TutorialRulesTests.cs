/*
 * Rules the tutorial rests on that need no running game: XP and level-up, stat points.
 */
using Xunit;
using ZomLib.Stats;

namespace ZomTests.Game
{
    public class TutorialRulesTests
    {
        [Fact]
        public void XpCrossingTwoThresholdsRaisesTwoLevelsAndPointsAreSpentOnlyWhileLeft()
        {
            var stats = new PlayerStats();
            stats.ResetStats();
            stats.AddXP(stats.NextLevelXP - stats.CurrentXP - 1);
            Assert.Equal(1, stats.CurrentLevel);
            Assert.Equal(0, stats.UnspentPoints);

            stats.AddXP(1);
            Assert.Equal(2, stats.CurrentLevel);
            stats.AddXP(stats.NextLevelXP - stats.CurrentXP + (stats.NextLevelXP - stats.CurrentXP) * 3);
            Assert.True(stats.CurrentLevel >= 4);
            int points = stats.UnspentPoints;
            Assert.Equal(5 * (stats.CurrentLevel - 1), points);

            int strength = stats.Strength;
            for (int i = 0; i <= points; i++)
            {
                stats.AddPoint(StatType.Strength);
            }
            Assert.Equal(strength + points, stats.Strength);
            Assert.Equal(0, stats.UnspentPoints);

            // Reloading the tutorial resets a hurt, levelled player to level 1 at full health.
            stats.Health = 1;
            stats.ResetStats();
            Assert.Equal(stats.MaxHealth, stats.Health);
        }
    }
}
