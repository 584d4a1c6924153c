/*
 * Tests drive St35Window through sendCommand, as a user typing into it would, and read results
 * from the engine and from the console text that WindowTests.console returns. Each test runs
 * inside WindowTests.onWindow. They cover player creation, AI plan commands, seeded symmetric
 * world generation, command files, world time and pausing.
 */
using System.Reflection;
using System.Windows.Forms;
using Sytavia.CSpaceEngine;
using Sytavia.MathStuff;
using Xunit;

namespace SpaceTactics35.Tests
{
    /// <summary>
    /// The world commands typed into the game window.
    /// </summary>
    public class CommandTests
    {
        [Fact]
        public void addPlayerChecksItsArgumentsAndCentresOnTheNewColony()
        {
            WindowTests.onWindow(delegate(St35Window w)
            {
                // Each row pairs the arguments after "/addplayer Bob" with a fragment of the
                // console message expected for them. The rows cover an unknown controller type,
                // non-numeric or out-of-range colour components, a non-integer team and too few
                // arguments.
                string[,] errors =
                {
                    { "robot 1 0 0 255", "human, computer, network, abandoned" },
                    { "human 1 p 0 255", "A piros színösszetevőnek számnak kell lennie." },
                    { "human 1 0 zold 255", "A zöld színösszetevőnek számnak kell lennie." },
                    { "human 1 0 0 k", "A kék színösszetevőnek számnak kell lennie." },
                    { "human 1 -1 0 255", "A piros összetevőnek 0-255 tartományban kell lennie." },
                    { "human 1 0 300 255", "A zöld összetevőnek 0-255 tartományban kell lennie." },
                    { "human 1 0 0 256", "A kék összetevőnek 0-255 tartományban kell lennie." },
                    { "human egy 0 0 255", "A játékos csapatának egész számnak kell lennie." },
                    { "human", "Pl.: /addplayer Zoltan human 1 0 0 255" }
                };
                for (int i = 0; i < errors.GetLength(0); i++)
                {
                    w.sendCommand("/addplayer Bob " + errors[i, 0]);
                    Assert.Contains(errors[i, 1], WindowTests.console(w));
                }
                // None of the rejected commands may add a player.
                Assert.Empty(w.engine.players);

                // One player is added per controller type. The view is centred on the newest
                // colony, so after the fourth command it sits at that player's centre.
                w.sendCommand("/addplayer Bob human 1 0 0 255");
                w.sendCommand("/addplayer Gep computer 2 255 0 0");
                w.sendCommand("/addplayer Net network 3 0 255 0");
                w.sendCommand("/addplayer Senki abandoned 4 255 255 0");
                Assert.Equal(4, w.engine.players.Count);
                // Each new player starts with a colony centre as its first unit.
                UnitBase centre = w.engine.players[3].getUnits()[0];
                Assert.IsType<U2ColonyCenter>(centre);
                Assert.Equal(((Vector3D)centre.getPosition()).x, w.getCenter().x);
                Assert.True(w.engine.players[0].getHumanControlled());
                Assert.True(w.engine.players[1].getComputerControlled());
                Assert.True(w.engine.players[2].getNetwork());
                // An abandoned player has none of the three control flags set.
                Assert.False(w.engine.players[3].getHumanControlled() || w.engine.players[3].getComputerControlled() || w.engine.players[3].getNetwork());

                // ai_plan takes a player id, a full type name and a count. The lines below check
                // an accepted plan, then refusals for MegaMissile and for a second ColonyCenter,
                // an unknown type, a non-integer count and an unknown id.
                int bob = w.engine.players[0].getId(), gep = w.engine.players[1].getId();
                w.sendCommand("/ai_plan " + bob + " SpaceTactics35.U2FastShip 2");
                Assert.Contains("Terv: 2 db", WindowTests.console(w));
                w.sendCommand("/ai_plan " + bob + " SpaceTactics35.U2MegaMissile 1");
                Assert.Contains("nem tud", WindowTests.console(w));
                w.sendCommand("/ai_plan " + bob + " SpaceTactics35.U2ColonyCenter 1");
                Assert.Contains("már van", WindowTests.console(w));
                w.sendCommand("/ai_plan " + bob + " SpaceTactics35.Nincs 2");
                Assert.Contains("A megadott egységtípus nem létezik.", WindowTests.console(w));
                w.sendCommand("/ai_plan " + bob + " SpaceTactics35.U2FastShip sok");
                Assert.Contains("A darabszám egész szám legyen.", WindowTests.console(w));
                w.sendCommand("/ai_plan 9999 SpaceTactics35.U2FastShip 2");
                Assert.Contains("A megadott id-del nincs játékos.", WindowTests.console(w));
                // ai_stats reports a computer player by name, and ai_dumptechtree prints the tree
                // as indented lines.
                w.sendCommand("/ai_stats " + gep);
                Assert.Contains("Gep (gépi játékos)", WindowTests.console(w));
                w.sendCommand("/ai_dumptechtree " + bob);
                Assert.Contains("|  Gyűjtőhajó", WindowTests.console(w));
            });
        }

        [Fact]
        public void startBuildsTheSameSymmetricWorldForTheSameSeeds()
        {
            WindowTests.onWindow(delegate(St35Window w)
            {
                w.sendCommand("/addplayer Bob human 1 0 0 255");
                w.sendCommand("/addplayer Gep abandoned 2 255 0 0");
                // The second and third numbers of /start are the seeds that /seed 1 2 sets later,
                // and the last two are the arguments of /generatesimmetric. Rerunning those two
                // commands reproduces the same world text.
                w.sendCommand("/start 3000 1 2 3 1");
                string first = world(w);
                Assert.Equal(3000, (double)w.getMapSize());
                // The view is centred on the first player's colony in y.
                Assert.Equal(((Vector3D)w.engine.players[0].getUnits()[0].getPosition()).y, w.getCenter().y);
                // Start adds a third player holding 12 units beside the two typed players.
                Assert.Equal(12, w.engine.players[2].getUnits().Count);
                // Two players: their colonies mirror each other through the centre.
                Vector3D bob = w.engine.players[0].getUnits()[0].getPosition(), gep = w.engine.players[1].getUnits()[0].getPosition();
                // Positions are compared to one decimal place: with Bob at (x, y), Gep must be at
                // (−x, −y).
                Assert.Equal(-bob.x, gep.x, 1);
                Assert.Equal(-bob.y, gep.y, 1);
                w.sendCommand("/seed 1 2");
                w.sendCommand("/generatesimmetric 3 1");
                Assert.Equal(first, world(w));
                // A non-integer unit count is rejected with a console message and leaves the world
                // as it was.
                w.sendCommand("/generatesimmetric 3 egy");
                Assert.Contains("Az egységek számának pozitív egész számnak kell lennie.", WindowTests.console(w));
                // Changing only the second seed from 2 to 5 must change the world.
                w.sendCommand("/start 3000 1 5 3 1");
                Assert.NotEqual(first, world(w));
            });
        }

        [Fact]
        public void worldCommandsSetTimeSizeSeedsAndPause()
        {
            WindowTests.onWindow(delegate(St35Window w)
            {
                // createworld 3 adds a single player holding 6 units.
                w.sendCommand("/createworld 3");
                Assert.Equal("Világegyetem", w.engine.players[0].getName());
                Assert.Equal(6, w.engine.players[0].getUnits().Count);
                // GetTempFileName creates an empty file, and the two commands written into it run
                // when /fetch reads it. A second fetch of a path the test never creates reports
                // the FileNotFoundException in the console.
                string file = System.IO.Path.GetTempFileName();
                System.IO.File.WriteAllText(file, "/setmapsize 4000\n/seed 11 12\n");
                w.sendCommand("/fetch " + file);
                w.sendCommand("/fetch " + file + ".nincs");
                Assert.Contains("A művelete .NET kívételt dobott: System.IO.FileNotFoundException", WindowTests.console(w));
                Assert.Equal(4000, (double)w.engine.mapSize);
                // /seed writes the two numbers straight into DeterministicRandom's static fields.
                Assert.Equal(11u, DeterministicRandom.m_w);
                Assert.Equal(12u, DeterministicRandom.m_z);
                w.sendCommand("/clearall");
                Assert.Empty(w.engine.players);

                // With the clock at 40 and a pause set for 45, pumping the window must leave the
                // timer stopped at exactly 45.
                w.sendCommand("/setworldtime 40");
                w.sendCommand("/pauseat 45");
                WindowTests.pump(800);
                Assert.Equal(45, w.engine.worldTimer);
                // OnKeyDown is not public, so it is called through reflection. The Pause key
                // resumes the paused engine, and the timer then moves past 45.
                typeof(St35Window).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(w, new object[] { new KeyEventArgs(Keys.Pause) });
                WindowTests.pump(300);
                Assert.True(w.engine.worldTimer > 45);
            });
        }

        /// <summary>
        /// Builds one line of id and x, y per unit, in player and unit order. Two worlds therefore
        /// compare equal only when ids, positions and order all match.
        /// </summary>
        private static string world(St35Window w)
        {
            string text = "";
            foreach (PlayerBase p in w.engine.players)
                foreach (UnitBase u in p.getUnits())
                    text += u.getId() + " " + u.getPosition().x + " " + u.getPosition().y + "\n";
            return text;
        }
    }
}
