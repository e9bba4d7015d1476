/*
 * Checks how Combo turns kills into a ComboStage. ComboOf records plain kills and tap kills, and
 * each test reads the stage's Points and Gems. The tests expect points to follow the plain kill
 * count and gems the tap kill count, with ResetCombo clearing only the plain kills.
 */
using ColonialDefense;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Kill combos: points from all kills, gems from tap kills, each from the last stage reached.
    /// </summary>
    public class ComboTests
    {
        /// <summary>
        /// Plain kills go in first, then tap kills, so both counters are set before any test reads
        /// the stage.
        /// </summary>
        private static Combo ComboOf(int kills, int tapKills)
        {
            var combo = new Combo();
            for (int i = 0; i < kills; i++)
                combo.AddKill();
            for (int i = 0; i < tapKills; i++)
                combo.AddTapKill();
            return combo;
        }

        [Fact]
        public void PointsFollowAllKillsAndGemsFollowTapKills()
        {
            ComboStage stage = ComboOf(12, 6).GetComboStage();

            Assert.Equal(1000, stage.Points);
            Assert.Equal(1, stage.Gems);
        }

        [Fact]
        public void FewerThanThreeKillsPayNothing()
        {
            ComboStage stage = ComboOf(2, 2).GetComboStage();

            Assert.Equal(0, stage.Points);
            Assert.Equal(0, stage.Gems);
        }

        [Fact]
        public void OverridingTheGemsLeavesTheStagesUntouched()
        {
            // Ten plain kills alone pay no gems. Ten later tap kills pay 2, so gems come from the
            // tap count and not from earlier kills.
            var combo = ComboOf(10, 0);
            Assert.Equal(0, combo.GetComboStage().Gems);

            for (int i = 0; i < 10; i++)
                combo.AddTapKill();

            Assert.Equal(2, combo.GetComboStage().Gems);
        }

        [Fact]
        public void ResetKeepsTheTapKills()
        {
            var combo = ComboOf(25, 5);
            // After the reset, points fall to 0 while the five tap kills still pay one gem.
            combo.ResetCombo();
            ComboStage stage = combo.GetComboStage();

            Assert.Equal(0, stage.Points);
            Assert.Equal(1, stage.Gems);
        }
    }
}
