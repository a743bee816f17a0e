/*
 * Checks how CharacterStat computes its value and when that value is refreshed. Flat modifiers are
 * added to the base, PercentAdd modifiers are summed into one factor and each PercentMult
 * multiplies on its own, whatever order they were added in.
 */
using Kryz.CharacterStats;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class CharacterStatTests
    {
        [Fact]
        public void FlatThenPercentAddSummedThenEachPercentMult()
        {
            var stat = new CharacterStat(100);
            stat.AddModifier(new StatModifier(0.5f, StatModType.PercentMult));
            stat.AddModifier(new StatModifier(0.1f, StatModType.PercentAdd));
            stat.AddModifier(new StatModifier(20, StatModType.Flat));
            stat.AddModifier(new StatModifier(0.2f, StatModType.PercentAdd));
            stat.AddModifier(new StatModifier(-0.5f, StatModType.PercentMult));

            // (100 + 20) × (1 + 0.1 + 0.2) × 1.5 × 0.5 gives 120 × 1.3 = 156, then 234, then 117.
            Assert.Equal((100 + 20) * 1.3f * 1.5f * 0.5f, stat.Value, 3);
        }

        [Fact]
        public void RemovingAModifierAndChangingOneAfterIsDirty()
        {
            var stat = new CharacterStat(10);
            var flat = new StatModifier(5, StatModType.Flat);
            var percent = new StatModifier(1, StatModType.PercentAdd);
            stat.AddModifier(flat);
            stat.AddModifier(percent);
            Assert.Equal(30, stat.Value, 3);

            flat.Value = 10;
            // Changing a modifier's Value leaves the cached 30 in place; only after isDirty is set
            // does (10 + 10) × 2 give 40.
            Assert.Equal(30, stat.Value, 3);
            stat.isDirty = true;
            Assert.Equal(40, stat.Value, 3);

            stat.RemoveModifier(percent);
            // Removing the percent modifier updates the value without setting isDirty: 10 + 10
            // gives 20.
            Assert.Equal(20, stat.Value, 3);
        }
    }
}
