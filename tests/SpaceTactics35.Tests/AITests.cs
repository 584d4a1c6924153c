/*
 * Tests AISystem against the real unit classes: the tech tree built for all types or for a single
 * player, the HTML tech-tree export triggered through a window command, and whole simulations. The
 * static constructor sets Warehouse.resourceTypeCount to 2 before any test builds a warehouse,
 * matching the two-slot cost and content arrays. The simulation tests build two worlds from the
 * same seeds and step them in lockstep to check that computer players act identically on both
 * peers. The last test uses TestWorld to check that an army goes after an enemy placed far away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using CSpaceEngine;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.MathStuff;
using Xunit;

namespace SpaceTactics35.Tests
{
    public class AITests
    {
        static AITests()
        {
            // This is process-wide static state, set once here so every test sees two resource
            // slots.
            Warehouse.resourceTypeCount = 2;
        }

        /// <summary>
        /// Returns the node for t, or fails the test with the type's name as the message when the
        /// tree lacks it.
        /// </summary>
        private static UnitTreeNode node(BijectiveDictionary<Type, UnitTreeNode> tree, Type t)
        {
            UnitTreeNode n;
            Assert.True(tree.TryGetValue(t, out n), t.Name);
            return n;
        }

        [Fact]
        public void wholeTechTree()
        {
            // Passing a null player builds the tree for every unit type.
            BijectiveDictionary<Type, UnitTreeNode> tree = AISystem.generateUnitTree(null);
            UnitTreeNode colony = node(tree, typeof(U2ColonyCenter));
            UnitTreeNode gatherer = node(tree, typeof(U2Gatherer));
            UnitTreeNode fast = node(tree, typeof(U2FastShip));
            Assert.Contains(gatherer, colony.childNodes);
            // Colony and gatherer are each other's children, so the tree contains cycles.
            Assert.Contains(colony, gatherer.childNodes);
            Assert.Equal(CreationInfo.NEWLY_CREATED, gatherer.wayOfCreation);
            Assert.Equal(CreationInfo.UPGRADED, fast.wayOfCreation);
            // The fast ship's single prerequisite must be the very instance held by the research
            // node.
            Assert.Same(node(tree, typeof(U2ReseachFastShip)).unit, Assert.Single(fast.prerequisitments));
            Assert.Contains(fast, node(tree, typeof(U2Hangar)).childNodes);
            Assert.Contains(node(tree, typeof(U2ReseachFastShip)), node(tree, typeof(U2Hangar)).childNodes);
            Assert.Contains(node(tree, typeof(U2OpticalResearch)), node(tree, typeof(U2Skylab)).childNodes);
            Assert.Equal(CreationInfo.STARTING, node(tree, typeof(U2MegaMissileResearch)).wayOfCreation);
        }

        [Fact]
        public void playerTreeHoldsOnlyWhatItReaches()
        {
            // A single colony centre makes the fast ship reachable, but neither the mega-missile
            // research nor a meteor.
            Player p = new Player("Teszt", new Vector3D(1, 0, 0), true, false, false, 1);
            p.addUnit(new U2ColonyCenter(VectorFixed.NULL, Fixed.ZERO, false, p, null));
            BijectiveDictionary<Type, UnitTreeNode> tree = AISystem.generateUnitTree(p);
            node(tree, typeof(U2FastShip));
            UnitTreeNode n;
            Assert.False(tree.TryGetValue(typeof(U2MegaMissileResearch), out n));
            Assert.False(tree.TryGetValue(typeof(W1MineralMeteor), out n));
        }

        [Fact]
        public void htmlPagesAndTheirLinks()
        {
            // A unique directory, because the command writes its pages into the current directory.
            string dir = Path.Combine(Path.GetTempPath(), "st35tt" + Guid.NewGuid().ToString("N"));
            string old = Environment.CurrentDirectory;
            Directory.CreateDirectory(dir);
            try
            {
                // The current directory is shared by the whole process, so the finally block
                // restores it before deleting the folder.
                Environment.CurrentDirectory = dir;
                WindowTests.onWindow(delegate(St35Window w) { w.sendCommand("/generatehtmltechtree"); });
                Assert.True(File.Exists("tt.css"));
                Assert.True(File.Exists("SpaceTactics35.U2ReseachFastShip.htm"));
                Assert.Contains("U2FastShip.htm", File.ReadAllText("SpaceTactics35.U2Hangar.htm"));
                Assert.Contains("href=\"SpaceTactics35.U2Gatherer.htm\"", File.ReadAllText("index.htm"));
                // Every href on every generated page must name a file that exists relative to the
                // directory.
                foreach (string page in Directory.GetFiles(dir, "*.htm"))
                    foreach (Match m in Regex.Matches(File.ReadAllText(page), "href=\"([^\"]+)\""))
                        Assert.True(File.Exists(m.Groups[1].Value), page + " -> " + m.Groups[1].Value);
            }
            finally
            {
                Environment.CurrentDirectory = old;
                Directory.Delete(dir, true);
            }
        }

        private static RTSEngine makeWorld()
        {
            RTSEngine engine = new RTSEngine(null, null, 5000);
            engine.userUnitData = new List<Sprite>();
            engine.players.Add(new Player("Gép1", new Vector3D(1, 0, 0), false, true, false, 1, 101));
            engine.players.Add(new Player("Gép2", new Vector3D(0, 0, 1), false, true, false, 2, 102));
            // Reseeded before each world is generated, so both calls made within one test produce
            // identical worlds.
            DeterministicRandom.setSeed(7, 11);
            engine.generateSimmetricWorld(
                new UnitBase[] { new W1MineralMeteor(VectorFixed.NULL, 0, false, null, null), new W1OreMeteor(VectorFixed.NULL, 0, false, null, null) },
                new UnitBase[] { new U2ColonyCenter(VectorFixed.NULL, 0, false, null, null) }, 6, 1);
            return engine;
        }

        [Fact]
        public void computerPlayersGatherBuildAndTrainAlikeOnEveryPeer()
        {
            RTSEngine engine = makeWorld();
            RTSEngine peer = makeWorld();
            PlayerBase a = engine.players[0];
            Assert.Contains("nem a gép", AISystem.aiStatusText(engine.players[2]));
            Fixed gathered = 0;
            Fixed last = a.getResources().total();
            bool fastShip = false;
            // Both engines step in turn 45000 times. Only rises in the total are added to
            // gathered, so spending does not cancel income: totals going 100, 130, 80, 90 add 30
            // and then 10, giving 40.
            for (int i = 0; i < 45000; i++)
            {
                engine.control();
                peer.control();
                if (a.getResources().total() > last)
                    gathered += a.getResources().total() - last;
                last = a.getResources().total();
                // Remembers a fast ship seen at any step, since the ship may be gone by the end.
                fastShip |= a.getUnits().Exists(delegate(UnitBase u) { return u is U2FastShip; });
            }
            Assert.True(gathered > 500, "gyűjtött: " + gathered);
            Assert.True(a.getUnits().FindAll(delegate(UnitBase u) { return u is U2Gatherer; }).Count > 1);
            Assert.Contains(a.getUnits(), delegate(UnitBase u) { return u is U2Hangar && !u.underConstruction(); });
            Assert.True(fastShip);
            Assert.Contains("Cél: Gyorshajó", AISystem.aiStatusText(a));
            // Both peers must agree on the status text and on every unit's x position for both
            // computer players, which shows the simulation stays deterministic.
            for (int k = 0; k < 2; k++)
            {
                Assert.Equal(AISystem.aiStatusText(engine.players[k]), AISystem.aiStatusText(peer.players[k]));
                Assert.Equal(engine.players[k].getUnits().ConvertAll(delegate(UnitBase u) { return u.getPosition().x; }), peer.players[k].getUnits().ConvertAll(delegate(UnitBase u) { return u.getPosition().x; }));
            }
        }

        [Fact]
        public void aComputerPlayerSendsItsArmyAtAnEnemyOutOfItsSight()
        {
            TestWorld w = new TestWorld();
            Player p = new Player("Gép", new Vector3D(1, 0, 0), false, true, false, 1);
            w.engine.players.Add(p);
            List<UnitBase> army = new List<UnitBase>();
            // Five fast ships in a column, 100 apart, with the target gatherer placed 5000 away on
            // the x axis.
            for (int i = 0; i < 5; i++)
                army.Add(w.add<U2FastShip>(p, 0, i * 100));
            UnitBase enemy = w.add<U2Gatherer>(w.addPlayer("b", 2, true), 5000, 0);
            // After 30 run steps, every ship must be attacking that same gatherer.
            w.run(30);
            Assert.True(army.TrueForAll(delegate(UnitBase u) { return u.getAction() == UnitBase.Action.Attack && u.getTargetUnit() == enemy; }));
        }
    }
}
