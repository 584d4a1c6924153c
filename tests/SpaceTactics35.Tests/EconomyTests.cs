/*
 * Economy tests queue orders for single units as CommandStructs on the engine, advance a TestWorld
 * and check training, rally points, repeated queues, meteor harvesting, building placement with
 * refunds, and research. Players start with 1000 of each resource type. Each expected figure is
 * therefore 1000 minus the prices paid, or plus what was gathered.
 */
using System.Collections.Generic;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Xunit;

namespace SpaceTactics35.Tests
{
    public class EconomyTests
    {
        /// <summary>
        /// Queues an order for one unit aimed at its own position, with relatedPlayerId set to −1.
        /// The index goes into targetUnitId, where it picks the entry of the unit's train list: 0
        /// is the gatherer and 1 the scout. Pending orders act only once the world runs, so each
        /// test runs a few ticks before checking.
        /// </summary>
        private static void command(TestWorld w, UnitBase.Action a, UnitBase unit, int index)
        {
            CommandStruct c = new CommandStruct();
            c.actionType = a;
            c.selectedUnitIds = new int[] { unit.getId() };
            c.target = unit.getPosition();
            c.targetUnitId = index;
            c.relatedPlayerId = -1;
            w.engine.addToPending(c);
        }

        [Fact]
        public void aColonyCentreTrainsAGathererThatGoesToTheRallyPoint()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            UnitBase centre = w.add<U2ColonyCenter>(a, 0, 0);
            w.order(0, 0, 0, 0);
            // Newly trained units head for this rally point.
            w.engine.setRallyPoint(new VectorFixed(600, 600, 0));
            command(w, UnitBase.Action.TRAINUNIT, centre, 0);
            w.run(3);
            // After three runs, the gatherer's price of 50 of resource 1 has been taken and the
            // gatherer is in training.
            Assert.Equal(950, (double)a.getResources().getResource(1));
            Assert.IsType<U2Gatherer>(centre.getTrainableBeingTrained());
            w.run(353);
            // The runs add up: training is halfway at 356 runs and finished by 716, with the
            // gatherer moving to the rally point.
            Assert.Equal(0.5, (double)centre.getTrainingProgress(), 2);
            w.run(360);
            UnitBase gatherer = a.getUnits().Find(delegate(UnitBase u) { return u is U2Gatherer; });
            Assert.Null(centre.getTrainableBeingTrained());
            Assert.Equal(UnitBase.Action.Move, gatherer.getAction());
            w.run(25 * 30);
            // Within a further 25 × 30 runs, the gatherer stands less than 1 away from (600, 600).
            Assert.True(TestWorld.distance(gatherer, 600, 600) < 1);
        }

        [Fact]
        public void theRepeatedQueueComesRound()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            UnitBase centre = w.add<U2ColonyCenter>(a, 0, 0);
            command(w, UnitBase.Action.TRAINUNIT, centre, 1);
            // The toggle uses no list entry, so its index is −1.
            command(w, UnitBase.Action.TOGGLE_REPEAT_QUEUE, centre, -1);
            w.run(256);
            // After 256 runs one scout is out and the repeat has started another, yet only one
            // scout's 40 of resource 1 has been paid.
            Assert.Single(a.getUnits(), delegate(UnitBase u) { return u is U2Scout; });
            Assert.IsType<U2Scout>(centre.getTrainableBeingTrained());
            Assert.Equal(1000 - 40, (double)a.getResources().getResource(1));
        }

        [Fact]
        public void gatherersHarvestMeteorsIntoTheResources()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            // A neutral owner with team −1 holds the meteors.
            Player n = w.addPlayer("n", -1, false);
            w.add<U2ColonyCenter>(a, 0, 0);
            UnitBase gatherer = w.add<U2Gatherer>(a, 300, 0);
            UnitBase meteor = w.add<W1MineralMeteor>(n, 900, 0);
            UnitBase other = w.add<W1OreMeteor>(n, 900, 400);
            // This leaves only 15 of resource 0 in the first meteor, so it runs dry within the
            // test.
            meteor.getContent().amounts[0] = 15;
            w.order(300, 0, 900, 0);
            w.run(25 * 30);
            // The first deliveries bring 10. The remaining 5 follow, the empty meteor is removed,
            // and the gatherer moves on by itself to the other meteor, which has then lost some of
            // its resource 1.
            Assert.Equal(1010, (double)a.getResources().getResource(0));
            w.run(25 * 60);
            Assert.DoesNotContain(meteor, n.getUnits());
            Assert.Equal(1015, (double)a.getResources().getResource(0));
            Assert.Same(other, gatherer.getTargetUnit());
            Assert.True(other.getContent().getResource(1) < 1000);
        }

        [Fact]
        public void aPlacedBuildingIsBuiltUpByGatherersAndRefundedIfDestroyedUnfinished()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            w.add<U2Gatherer>(a, 0, 0);
            CommandStruct c = new CommandStruct();
            c.actionType = UnitBase.Action.PLACE_BUILDING;
            c.target = new VectorFixed(400, 0, 0);
            // A DepositPlace is built here only to read its prototype id. The same command is
            // queued twice, which places two sites.
            c.targetUnitId = new U2DepositPlace(VectorFixed.NULL, 0, true, null, null).getPrototypeId();
            c.relatedPlayerId = a.getId();
            w.engine.addToPending(c);
            w.engine.addToPending(c);
            w.run(3);
            Assert.Equal(1001, c.targetUnitId);
            // Two sites cost 300 of resource 0 and 100 of resource 1, so one costs 150 and 50.
            // Each site starts under construction with 1 hit point.
            Assert.Equal(new double[] { 1000 - 300, 1000 - 100 }, new[] { (double)a.getResources().getResource(0), (double)a.getResources().getResource(1) });
            List<UnitBase> sites = a.getUnits().FindAll(delegate(UnitBase u) { return u is U2DepositPlace; });
            Assert.True(sites[0].underConstruction());
            Assert.Equal(1, (double)sites[0].getHitPoints());
            // The gatherer at the origin is sent to the first site at (400, 0). 25 × 150 runs do
            // not finish it, twice that does, at 1500 hit points.
            w.order(0, 0, 400, 0);
            w.run(25 * 150);
            Assert.True(sites[0].underConstruction());
            w.run(25 * 150);
            Assert.False(sites[0].underConstruction());
            Assert.Equal(1500, (double)sites[0].getHitPoints());
            // Killing the second, unfinished site returns its full 150 of resource 0: 700 + 150 =
            // 850.
            sites[1].kill();
            w.run(1);
            Assert.Equal(1000 - 150, (double)a.getResources().getResource(0));
        }

        [Fact]
        public void aHangarResearchesTheFastShipThenTrainsOne()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            UnitBase hangar = w.add<U2Hangar>(a, 0, 0);
            UnitBase later = w.add<U2Hangar>(a, 1000, 0);
            // A new hangar offers a single entry, the research, at index 0.
            Assert.Single(hangar.getCurrentTrains());
            command(w, UnitBase.Action.TRAINUNIT, hangar, 0);
            // Once researched, the fast ship appears at index 1 on every hangar of the player,
            // including one added afterwards.
            w.run(3 + 25 * 200);
            Assert.IsType<U2FastShip>(hangar.getCurrentTrains()[1]);
            Assert.IsType<U2FastShip>(later.getCurrentTrains()[1]);
            Assert.IsType<U2FastShip>(w.add<U2Hangar>(a, 2000, 0).getCurrentTrains()[1]);
            command(w, UnitBase.Action.TRAINUNIT, hangar, 1);
            w.run(3 + 25 * 20);
            Assert.Single(a.getUnits(), delegate(UnitBase u) { return u is U2FastShip; });
            // The research costs 500 and the ship 240 of resource 0.
            Assert.Equal(1000 - 500 - 240, (double)a.getResources().getResource(0));
        }

        [Fact]
        public void anUpgraderResearchChangesTheUnitsOfTheTypeItKeys()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            UnitBase hangar = w.add<U2Hangar>(a, 0, 0);
            UnitBase skylab = w.add<U2Skylab>(a, 500, 0);
            // The baseline is the hangar's optical damage before the research. Afterwards it falls
            // by a further 0.97^20, about 0.54, while the skylab's stays the same.
            double before = (double)hangar.damageFrom(100, UnitBase.DamageType.OPTICAL);
            a.research(new U2OpticalResearch());
            Assert.Equal(before * System.Math.Pow(0.97, 20), (double)hangar.damageFrom(100, UnitBase.DamageType.OPTICAL), 1);
            Assert.Equal(before, (double)skylab.damageFrom(100, UnitBase.DamageType.OPTICAL), 1);
        }
    }
}
