/*
 * Checks that a player sees other players' units only within its units' sight, while the neutral
 * meteor is seen even at 2500.
 */
using Sytavia.CSpaceEngine;
using Xunit;

namespace SpaceTactics35.Tests
{
    public class WorldTests
    {
        [Fact]
        public void enemiesShowOnlyInSight()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            Player b = w.addPlayer("b", 2, false);
            Player n = w.addPlayer("n", -1, false);
            w.add<U2Gatherer>(a, 0, 0);
            UnitBase near = w.add<U2Gatherer>(b, 400, 0);
            UnitBase far = w.add<U2Gatherer>(b, 2000, 0);
            UnitBase meteor = w.add<W1MineralMeteor>(n, 2500, 0);
            // Visibility is worked out here; before this call the visible lists are not checked.
            w.engine.showUnits();
            // a's gatherer stands at the origin: the enemy at 400 is seen, the one at 2000 is not.
            Assert.True(a.getVisibleExternalUnits().ContainsKey(near));
            Assert.False(a.getVisibleExternalUnits().ContainsKey(far));
            Assert.True(a.getVisibleExternalUnits().ContainsKey(meteor));
        }
    }
}
