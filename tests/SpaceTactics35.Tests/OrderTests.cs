/*
 * Checks how the engine turns a player's selection boxes and clicks into selections and unit
 * orders, using TestWorld to place units and run ticks. Each test builds a fresh world, changes
 * the selection through the engine's select calls or TestWorld.order, then runs ticks and reads
 * the units' actions, targets and positions. An order reaches a unit only after the engine's
 * command latency has passed, so assertions on a unit's action come after a run.
 */
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.MathStuff;
using Xunit;

namespace SpaceTactics35.Tests
{
    public class OrderTests
    {
        /// <summary>
        /// Keeps every unit that was already selected (dst) and adds any unit inside the box (src),
        /// so after the second box the two gatherers and the scout make three.
        /// </summary>
        private static readonly PlayerBase.SelectFunc add = delegate(bool src, bool dst) { return dst ? true : src; };
        /// <summary>
        /// Keeps a unit only if it was selected and is not inside the box.
        /// </summary>
        private static readonly PlayerBase.SelectFunc remove = delegate(bool src, bool dst) { return dst && !src; };

        [Fact]
        public void boxSelectionModesAndGroups()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            Player b = w.addPlayer("b", 2, false);
            UnitBase g1 = w.add<U2Gatherer>(a, 0, 0);
            UnitBase g2 = w.add<U2Gatherer>(a, 300, 0);
            UnitBase s = w.add<U2Scout>(a, 600, 0);
            UnitBase enemy = w.add<U2Scout>(b, 900, 0);
            RTSEngine e = w.engine;

            // The box from (-50,-50) to (350,50) holds g1 at x 0 and g2 at x 300 but not the scout
            // at x 600.
            e.selectUnits(new Vector3D(-50, -50, 0), new Vector3D(350, 50, 0), TestWorld.replace);
            Assert.Equal(new[] { g1, g2 }, a.getSelectedUnits());
            e.selectUnits(new Vector3D(550, -50, 0), new Vector3D(650, 50, 0), add);
            Assert.Equal(3, a.getSelectedUnits().Count);
            // Only g1 lies in this box, so removing it leaves g2 and s.
            e.selectUnits(new Vector3D(-50, -50, 0), new Vector3D(50, 50, 0), remove);
            Assert.Equal(new[] { g2, s }, a.getSelectedUnits());

            // Group 1 takes the current selection, g2 and s, and it comes back after the selection
            // is replaced by g1 alone.
            e.associateGroup(1);
            Assert.Equal(1, s.getGroupNumber());
            e.selectUnits(new Vector3D(-50, -50, 0), new Vector3D(50, 50, 0), TestWorld.replace);
            e.selectGroup(1, TestWorld.replace);
            Assert.Equal(new[] { g2, s }, a.getSelectedUnits());

            // The point (300,0) is on g2, a gatherer, so the area picks the gatherers but neither
            // scout.
            e.selectSameTypeInArea(new Vector3D(-1000, -1000, 0), new Vector3D(1000, 1000, 0), new Vector3D(300, 0, 0), TestWorld.replace);
            Assert.Equal(new[] { g1, g2 }, a.getSelectedUnits());
            a.filterSelectedByType(typeof(U2Scout));
            Assert.Empty(a.getSelectedUnits());

            // A click on another player's unit shows it without selecting it.
            e.selectUnits(new Vector3D(900, 0, 0), new Vector3D(900, 0, 0), TestWorld.replace);
            Assert.Empty(a.getSelectedUnits());
            Assert.True(a.isSelected(enemy));
        }

        [Fact]
        public void moveOrderWaitsForTheLatencyAndArrives()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            UnitBase g = w.add<U2Gatherer>(a, 0, 0);
            w.order(0, 0, 800, 300);
            Assert.Equal(UnitBase.Action.Move, w.engine.lastOrder);
            // For commandLatency ticks the unit still has no action; it starts moving on the next
            // tick.
            w.run(w.engine.commandLatency);
            Assert.Equal(UnitBase.Action.NONE, g.getAction());
            w.run(1);
            Assert.Equal(UnitBase.Action.Move, g.getAction());
            // 500 ticks are allowed for the trip of about 854 units; on arrival the action falls
            // back to NONE.
            w.run(25 * 20);
            Assert.Equal(UnitBase.Action.NONE, g.getAction());
            Assert.True(TestWorld.distance(g, 800, 300) < 1);
            Vector3D p = g.getPosition();
            // Another 25 ticks leave x unchanged, so the unit stays put once it has arrived.
            w.run(25);
            Assert.Equal(p.x, ((Vector3D)g.getPosition()).x);
        }

        [Fact]
        public void aClickMeansAttackHarvestBuildOrMove()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            Player b = w.addPlayer("b", 2, false);
            Player n = w.addPlayer("n", -1, false);
            UnitBase ship = w.add<U2FastShip>(a, 0, 0);
            UnitBase gatherer = w.add<U2Gatherer>(a, 0, 1000);
            UnitBase target = w.add<U2Scout>(b, 1200, 0);
            UnitBase meteor = w.add<W1MineralMeteor>(n, 0, 1600);
            UnitBase site = w.add<U2Hangar>(a, -600, 1000);
            // Only the hangar is also entered into the world, with its own position and the shared
            // sprite list.
            site.enterWorld(site.getPosition(), 0, w.sprites, true);

            w.order(0, 0, 1200, 0);
            w.order(0, 1000, 0, 1600);
            w.run(3);
            Assert.Equal(UnitBase.Action.Attack, ship.getAction());
            Assert.Same(target, ship.getTargetUnit());
            Assert.Equal(UnitBase.Action.Load, gatherer.getAction());
            // Right-clicking its own hangar records Load as the engine's last order, yet the
            // gatherer's action afterwards is Build.
            w.order(0, 1000, -600, 1000);
            Assert.Equal(UnitBase.Action.Load, w.engine.lastOrder);
            w.order(0, 0, 0, 500);
            w.run(3);
            Assert.Equal(UnitBase.Action.Build, gatherer.getAction());
            Assert.Equal(UnitBase.Action.Move, ship.getAction());

            // The ship is still the selection from the last order, so stopping it and setting a
            // rally point leave it with no action.
            a.stopSelectedUnits();
            w.engine.setRallyPoint(new VectorFixed(100, 100, 0));
            w.run(3);
            Assert.Equal(UnitBase.Action.NONE, ship.getAction());
            w.engine.deleteOneSelected();
            w.run(3);
            Assert.DoesNotContain(ship, a.getUnits());
        }
    }
}
