/*
 * Network tests connect a host to a client over loopback TCP and tick both RTSEngines by hand from
 * the test thread, so the order of calls decides what each side has seen. step and pausedAt
 * advance the engines until a condition holds. describeWorld turns an engine's state into sorted
 * text for comparing host and client. The tests cover chat, measured command latency, a lockstep
 * start, a unit moving on both sides, the host's limit on running ahead, and port and version
 * handling.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Xunit;

namespace SpaceTactics35.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// Binds port 0 so the system picks an unused port, then frees it for the test to listen
        /// on.
        /// </summary>
        internal static int freePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// The client gets its own window, which shares the given engine, and writes to the given
        /// console.
        /// </summary>
        private static St35Client newClient(RTSEngine engine, GameConsole console, string nick, int version)
        {
            St35Client.ClientStruct cs = new St35Client.ClientStruct();
            cs.gc = console;
            cs.gameWindow = new St35Window();
            cs.gameWindow.engine = engine;
            return new St35Client(cs, engine, nick, version);
        }

        /// <summary>
        /// Ticks the engines in turn until the condition holds; false after 10 seconds.
        /// </summary>
        private static bool step(Func<bool> until, params RTSEngine[] engines)
        {
            Stopwatch clock = Stopwatch.StartNew();
            // The condition is checked before each round, so a condition that is already true
            // ticks nothing.
            while (!until())
            {
                if (clock.ElapsedMilliseconds > 10000)
                    return false;
                foreach (RTSEngine e in engines)
                    e.control();
                Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>
        /// Clears the pause on each engine and sets its pause point to t. It then ticks until every
        /// engine stands paused at exactly t, returning false after the timeout.
        /// </summary>
        private static bool pausedAt(int t, params RTSEngine[] engines)
        {
            foreach (RTSEngine e in engines)
            {
                e.paused = false;
                e.setPauseAt(t);
            }
            return step(delegate { return Array.TrueForAll(engines, delegate(RTSEngine e) { return e.paused && e.worldTimer == t; }); }, engines);
        }

        /// <summary>
        /// Lists each player's name and resources and each unit's id with raw fixed-point x, y.
        /// Sorting makes the text independent of player and unit order, and raw values make
        /// equality exact.
        /// </summary>
        private static string describeWorld(RTSEngine e)
        {
            List<string> units = new List<string>();
            foreach (PlayerBase p in e.players)
            {
                units.Add(p.getName() + ":" + p.getResources());
                foreach (UnitBase u in p.getUnits())
                    units.Add(u.getId() + ":" + u.getPosition().x.raw + "," + u.getPosition().y.raw);
            }
            units.Sort();
            return String.Join(" ", units.ToArray());
        }

        /// <summary>
        /// Two game windows, host and client, typed into as their users do; their engines tick
        /// here, between the typed lines.
        /// </summary>
        [Fact]
        public void hostAndClientPlayInStep()
        {
            WindowTests.onWindow(delegate(St35Window hostWindow)
            {
                St35Window guestWindow = new St35Window();
                guestWindow.Show();
                guestWindow.nick = "Kliens";
                RTSEngine host = hostWindow.engine, guest = guestWindow.engine;
                int port = freePort();
                hostWindow.server.startListening(port);
                // A second connect replaces the first, which the host then drops.
                guestWindow.sendCommand("/connect 127.0.0.1 " + port);
                guestWindow.sendCommand("/connect 127.0.0.1 " + port);
                guestWindow.sendCommand("szia");
                // Both consoles must show the client's line while the host and client engines tick
                // in turn.
                Assert.True(step(delegate { return WindowTests.console(hostWindow).Contains("Kliens:szia") && WindowTests.console(guestWindow).Contains("Kliens:szia"); }, host, guest));
                Assert.Contains("*** Kliens csatlakozott.", WindowTests.console(hostWindow));
                hostWindow.sendCommand("hello");
                Assert.True(step(delegate { return WindowTests.console(guestWindow).Contains("<Játékos>:hello"); }, host, guest));

                // A ping sent while the client does not answer takes long to come back.
                Stopwatch alone = Stopwatch.StartNew();
                // The guest is not ticked for 1.2 seconds, so a ping it should answer has to wait.
                // Both then run until the host's latency is above 2 frames and the guest holds the
                // same value.
                step(delegate { return alone.ElapsedMilliseconds > 1200; }, host);
                Assert.True(step(delegate { return host.commandLatency > 2 && guest.commandLatency == host.commandLatency; }, host, guest));
                guestWindow.sendCommand("/getlatency");
                Assert.Contains("A latency most " + host.commandLatency + " frame", WindowTests.console(guestWindow));

                hostWindow.sendCommand("/addplayer Host human 1 255 0 0");
                hostWindow.sendCommand("/addplayer Kliens network 2 0 0 255");
                // A computer player spends before /START; the game starts from the same state.
                hostWindow.sendCommand("/addplayer Gep computer 3 0 255 0");
                // 100 host ticks let the computer player act before /start.
                for (int i = 0; i < 100; i++)
                    host.control();
                hostWindow.sendCommand("/start 10000 12345 67890 2 1");
                // Both engines pause at tick 50 with identical worlds, and the guest's human
                // player is Kliens.
                Assert.True(pausedAt(50, host, guest));
                Assert.Equal(describeWorld(host), describeWorld(guest));
                Assert.Equal("Kliens", guest.getHumanPlayer().getName());
                Assert.Equal(host.players.Count, guest.players.Count);

                // The client's right click: its colony centre moves on both sides at the same tick.
                UnitBase mine = guest.getHumanPlayer().getUnits()[0];
                VectorFixed start = mine.getPosition();
                // A zero-size selection box at the unit's own position picks that unit, and the
                // order points 1000 ahead along its facing.
                guest.selectUnits(start, start, TestWorld.replace);
                // The order acts latency ticks after it is issued. At that tick the unit has not
                // moved on either side; one tick later it has moved, equally on both.
                int at = guest.worldTimer + guest.commandLatency;
                guest.issueCommand(start + new VectorFixed(Fixed.cos(mine.getAngle()), Fixed.sin(mine.getAngle()), Fixed.ZERO) * 1000);
                UnitBase copy = host.findUnit(mine.getId());
                Assert.True(pausedAt(at, host, guest));
                Assert.Equal(start, copy.getPosition());
                Assert.Equal(start, mine.getPosition());
                Assert.True(pausedAt(at + 1, host, guest));
                Assert.NotEqual(start, mine.getPosition());
                Assert.Equal(mine.getPosition(), copy.getPosition());
                Assert.Equal(describeWorld(host), describeWorld(guest));

                // Alone, the host runs ahead only as far as the client's orders may still come.
                host.paused = false;
                // −1 clears the pause point, and the host then ticks alone for 300 ms.
                host.setPauseAt(-1);
                alone.Restart();
                step(delegate { return alone.ElapsedMilliseconds > 300; }, host);
                // The host gets at least 2 ticks but no more than latency ticks ahead of the
                // stalled guest.
                Assert.InRange(host.worldTimer, guest.worldTimer + 2, guest.worldTimer + host.commandLatency);
                hostWindow.server.stopListening();
                // Without the host, the client's chat is echoed locally again.
                Assert.True(step(delegate { guestWindow.sendCommand("egyedul"); return WindowTests.console(guestWindow).Contains("Kliens:egyedul"); }, guest));
            });
        }

        [Fact]
        public void listeningMovesToTheNewPortAndVersionsDiffer()
        {
            // These engines have no windows. The host engine gets the server, and the guest engine
            // gets the client once it connects.
            RTSEngine guest = new RTSEngine(null, null, (Fixed)10000L);
            GameConsole console = new GameConsole(null);
            St35Client client = newClient(guest, console, "Kliens", 34);
            St35Server.ServerStruct ss = new St35Server.ServerStruct();
            ss.console = new GameConsole(null);
            St35Server server = new St35Server(ss, 35);
            RTSEngine host = new RTSEngine(server, null, (Fixed)10000L);
            int first = freePort();
            // Listening on a second port closes the first, so connecting to the first port fails.
            server.startListening(first);
            int port = freePort();
            server.startListening(port);
            Assert.ThrowsAny<SocketException>(delegate { new TcpClient("127.0.0.1", first); });
            // Client version 34 meets server version 35, and the message naming both versions must
            // appear among the last five console lines.
            client.connect("127.0.0.1", port, 34);
            guest.setClient(client);
            Assert.True(step(delegate { return console.getLastLines(5).Contains("A host verziója:35,a te verziód: 34"); }, host, guest));
            server.stopListening();
        }
    }
}
