using System.Collections.Generic;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.MathStuff;
using Xunit;

namespace SpaceTactics35.Tests
{
    public class WorldTests
    {
        private static List<string> generate(TestWorld w, uint seed1, uint seed2)
        {
            DeterministicRandom.setSeed(seed1, seed2);
            w.engine.generateSimmetricWorld(
                new UnitBase[] { new W1MineralMeteor(VectorFixed.NULL, 0, false, null, null), new W1OreMeteor(VectorFixed.NULL, 0, false, null, null) },
                new UnitBase[] { new U2ColonyCenter(VectorFixed.NULL, 0, false, null, null) }, 3, 1);
            List<string> units = new List<string>();
            foreach (PlayerBase p in w.engine.players)
                foreach (UnitBase u in p.getUnits())
                    units.Add(string.Format("{0} {1} {2} {3} {4}", p.getName(), u.getName(), u.getId(), u.getPosition().x, u.getPosition().y));
            return units;
        }

        [Fact]
        public void symmetricWorldIsTheSameForTheSameSeeds()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            Player b = w.addPlayer("b", 2, false);
            w.add<U2Gatherer>(a, 0, 0);
            List<string> first = generate(w, 1, 2);
            Assert.Equal(first, generate(w, 1, 2));
            Assert.NotEqual(first, generate(w, 1, 3));

            generate(w, 1, 2);
            PlayerBase neutral = w.engine.players[2];
            Assert.Equal(12, neutral.getUnits().Count);
            Assert.True(neutral.getUnits().TrueForAll(u => u.getOwner() == neutral));
            Assert.Single(a.getUnits());
            Assert.IsType<U2ColonyCenter>(a.getUnits()[0]);
            // Two players: every position has its mirror through the centre.
            Vector3D ca = a.getUnits()[0].getPosition(), cb = b.getUnits()[0].getPosition();
            Assert.Equal(-ca.x, cb.x, 1);
            Assert.Equal(-ca.y, cb.y, 1);
            Vector3D m0 = neutral.getUnits()[0].getPosition(), m1 = neutral.getUnits()[1].getPosition();
            Assert.Equal(-m0.x, m1.x, 1);
            Assert.True(m0.x * m0.x + m0.y * m0.y < 3000.0 * 3000);
            Assert.Equal(ca.x, ((Vector3D)w.engine.getHumanControlledUnitPosition()).x);
        }

        [Fact]
        public void pauseAtStopsTheWorldTimer()
        {
            TestWorld w = new TestWorld();
            w.engine.setPauseAt(50);
            w.run(80);
            Assert.Equal(50, w.engine.worldTimer);
            Assert.True(w.engine.paused);
        }

        [Fact]
        public void unitsTakeTheirValuesFromTheirType()
        {
            TestWorld w = new TestWorld();
            Player a = w.addPlayer("a", 1, true);
            U2Hangar h1 = w.add<U2Hangar>(a, 0, 0);
            U2Hangar h2 = w.add<U2Hangar>(a, 500, 0);
            Assert.Equal(4000, (double)h1.getHitPoints());
            Assert.Equal("U2-es gyár", h1.getName());
            Assert.NotEqual(h1.getId(), h2.getId());
            Assert.Same(a, PlayerBase.getPlayerById(a.getId()));
            Assert.Throws<KeyNotFoundException>(() => PlayerBase.getPlayerById(-5));
            // Each unit holds a copy of the shared starting content.
            Warehouse.transferFromWorld(h1.getContent(), new Fixed[] { 5, 0 });
            Assert.True(h2.getContent().empty());
            Assert.True(new U2Hangar(VectorFixed.NULL, 0, false, null, null).getContent().empty());
        }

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
            w.engine.showUnits();
            Assert.True(a.getVisibleExternalUnits().ContainsKey(near));
            Assert.False(a.getVisibleExternalUnits().ContainsKey(far));
            Assert.True(a.getVisibleExternalUnits().ContainsKey(meteor));
        }
    }
}
