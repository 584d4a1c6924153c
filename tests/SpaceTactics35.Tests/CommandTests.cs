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
                w.sendCommand("/addplayer Bob robot 1 0 0 255");
                w.sendCommand("/addplayer Bob human 1 0 zold 255");
                w.sendCommand("/addplayer Bob human 1 0 0 256");
                w.sendCommand("/addplayer Bob human egy 0 0 255");
                w.sendCommand("/addplayer Bob human");
                string text = WindowTests.console(w);
                Assert.Contains("human, computer, network, abandoned", text);
                Assert.Contains("A zöld színösszetevőnek számnak kell lennie.", text);
                Assert.Contains("A kék összetevőnek 0-255 tartományban kell lennie.", text);
                Assert.Contains("A játékos csapatának egész számnak kell lennie.", text);
                Assert.Contains("Pl.: /addplayer Zoltan human 1 0 0 255", text);
                Assert.Empty(w.engine.players);

                w.sendCommand("/addplayer Bob human 1 0 0 255");
                w.sendCommand("/addplayer Gep abandoned 2 255 0 0");
                Assert.Equal(2, w.engine.players.Count);
                UnitBase centre = w.engine.players[1].getUnits()[0];
                Assert.IsType<U2ColonyCenter>(centre);
                Assert.Equal(((Vector3D)centre.getPosition()).x, w.getCenter().x);
                Assert.True(w.engine.players[0].getHumanControlled());
            });
        }

        [Fact]
        public void startBuildsTheSameSymmetricWorldForTheSameSeeds()
        {
            WindowTests.onWindow(delegate(St35Window w)
            {
                w.sendCommand("/addplayer Bob human 1 0 0 255");
                w.sendCommand("/addplayer Gep abandoned 2 255 0 0");
                w.sendCommand("/start 3000 1 2 3 1");
                string first = world(w);
                Assert.Equal(3000, (double)w.getMapSize());
                Assert.Equal(((Vector3D)w.engine.players[0].getUnits()[0].getPosition()).y, w.getCenter().y);
                Assert.Equal(12, w.engine.players[2].getUnits().Count);
                w.sendCommand("/seed 1 2");
                w.sendCommand("/generatesimmetric 3 1");
                Assert.Equal(first, world(w));
                w.sendCommand("/start 3000 1 5 3 1");
                Assert.NotEqual(first, world(w));
            });
        }

        [Fact]
        public void worldCommandsSetTimeSizeSeedsAndPause()
        {
            WindowTests.onWindow(delegate(St35Window w)
            {
                w.sendCommand("/createworld 3");
                Assert.Equal("Világegyetem", w.engine.players[0].getName());
                Assert.Equal(6, w.engine.players[0].getUnits().Count);
                string file = System.IO.Path.GetTempFileName();
                System.IO.File.WriteAllText(file, "/setmapsize 4000\n/seed 11 12\n");
                w.sendCommand("/fetch " + file);
                w.sendCommand("/fetch " + file + ".nincs");
                Assert.Contains("A művelete .NET kívételt dobott: System.IO.FileNotFoundException", WindowTests.console(w));
                Assert.Equal(4000, (double)w.engine.mapSize);
                Assert.Equal(11u, DeterministicRandom.m_w);
                Assert.Equal(12u, DeterministicRandom.m_z);
                w.sendCommand("/clearall");
                Assert.Empty(w.engine.players);

                w.sendCommand("/setworldtime 40");
                w.sendCommand("/pauseat 45");
                WindowTests.pump(800);
                Assert.Equal(45, w.engine.worldTimer);
                typeof(St35Window).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(w, new object[] { new KeyEventArgs(Keys.Pause) });
                WindowTests.pump(300);
                Assert.True(w.engine.worldTimer > 45);
            });
        }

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
