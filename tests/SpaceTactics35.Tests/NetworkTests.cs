using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.MathStuff;
using Xunit;

namespace SpaceTactics35.Tests
{
    public class NetworkTests
    {
        internal static int freePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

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

        private static void stepAlone(RTSEngine e, int milliseconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            step(() => clock.ElapsedMilliseconds > milliseconds, e);
        }

        private static bool pausedAt(int t, params RTSEngine[] engines)
        {
            foreach (RTSEngine e in engines)
            {
                e.paused = false;
                e.setPauseAt(t);
            }
            return step(() => Array.TrueForAll(engines, e => e.paused && e.worldTimer == t), engines);
        }

        private static string describeWorld(RTSEngine e)
        {
            List<string> units = new List<string>();
            foreach (PlayerBase p in e.players)
                foreach (UnitBase u in p.getUnits())
                    units.Add(u.getId() + ":" + u.getPosition().x.raw + "," + u.getPosition().y.raw);
            units.Sort();
            return String.Join(" ", units.ToArray());
        }

        [Fact]
        public void hostAndClientPlayInStep()
        {
            Warehouse.resourceTypeCount = 2;
            St35Window.worldUnits = new List<UnitBase> { new W1MineralMeteor(VectorFixed.NULL, Fixed.ZERO, false, null, null), new W1OreMeteor(VectorFixed.NULL, Fixed.ZERO, false, null, null) };
            St35Window.playerUnits = new List<UnitBase> { new U2ColonyCenter(VectorFixed.NULL, Fixed.ZERO, false, null, null) };

            St35Server.ServerStruct ss = new St35Server.ServerStruct();
            ss.console = new GameConsole(null);
            St35Server server = new St35Server(ss, 35);
            RTSEngine host = new RTSEngine(server, null, (Fixed)10000L);
            int port = freePort();
            server.startListening(port);

            GameConsole clientConsole = new GameConsole(null);
            RTSEngine guest = new RTSEngine(null, null, (Fixed)10000L);
            St35Client client = newClient(guest, clientConsole, "Kliens", 35);
            client.connect("127.0.0.1", port, 35);
            guest.setClient(client);

            NetworkPacket up = new NetworkPacket();
            up.type = NetworkPacket.PacketType.CHAT;
            up.chatMessage = "Kliens:szia";
            client.sendPacketUp(up);
            Assert.True(step(() => ss.console.getLastLines(1) == "Kliens:szia" && clientConsole.getLastLines(1) == "Kliens:szia", host, guest));
            Assert.Contains("*** Kliens csatlakozott.", ss.console.getLastLines(5));
            NetworkPacket down = new NetworkPacket();
            down.type = NetworkPacket.PacketType.CHAT;
            down.chatMessage = "Host:hello";
            server.sendToAll(down);
            Assert.True(step(() => clientConsole.getLastLines(1) == "Host:hello", host, guest));

            // A ping sent while the client does not answer takes long to come back.
            stepAlone(host, 1200);
            Assert.True(step(() => host.commandLatency > 2 && guest.commandLatency == host.commandLatency, host, guest));

            host.players.Add(new Player("Host", new Vector3D(1, 0, 0), true, false, false, 1));
            host.players.Add(new Player("Kliens", new Vector3D(0, 0, 1), false, false, true, 2));
            host.mapSize = (Fixed)10000L;
            DeterministicRandom.setSeed(12345, 67890);
            host.generateSimmetricWorld(St35Window.worldUnits.ToArray(), St35Window.playerUnits.ToArray(), 2, 1);
            host.worldTimer = 0;
            host.broadcastPlayerInfo();
            server.broadcastStartGame(10000, 12345, 67890, 2, 1);

            Assert.True(pausedAt(50, host, guest));
            Assert.Equal(describeWorld(host), describeWorld(guest));
            Assert.Equal("Kliens", guest.getHumanPlayer().getName());
            Assert.Equal(host.players.Count, guest.players.Count);

            UnitBase mine = guest.getHumanPlayer().getUnits()[0];
            VectorFixed start = mine.getPosition();
            CommandStruct c = new CommandStruct();
            c.actionType = UnitBase.Action.Move;
            c.selectedUnitIds = new int[] { mine.getId() };
            c.target = start + new VectorFixed(Fixed.cos(mine.getAngle()), Fixed.sin(mine.getAngle()), Fixed.ZERO) * 1000;
            c.targetUnitId = -1;
            c.relatedPlayerId = guest.getHumanPlayer().getId();
            guest.addToPending(c);
            Assert.True(c.eventAt > 50);

            UnitBase copy = host.findUnit(mine.getId());
            Assert.True(pausedAt(c.eventAt, host, guest));
            Assert.Equal(start, copy.getPosition());
            Assert.Equal(start, mine.getPosition());
            Assert.True(pausedAt(c.eventAt + 1, host, guest));
            Assert.NotEqual(start, mine.getPosition());
            Assert.Equal(mine.getPosition(), copy.getPosition());
            Assert.Equal(describeWorld(host), describeWorld(guest));

            // Alone, the host runs ahead only as far as the client's orders may still come.
            host.paused = false;
            host.setPauseAt(-1);
            stepAlone(host, 300);
            Assert.InRange(host.worldTimer, guest.worldTimer + 2, guest.worldTimer + host.commandLatency);
            server.stopListening();
        }

        [Fact]
        public void connectFailsAndVersionsDiffer()
        {
            RTSEngine guest = new RTSEngine(null, null, (Fixed)10000L);
            GameConsole console = new GameConsole(null);
            St35Client client = newClient(guest, console, "Kliens", 34);
            Assert.ThrowsAny<SocketException>(() => client.connect("127.0.0.1", freePort(), 34));

            St35Server.ServerStruct ss = new St35Server.ServerStruct();
            ss.console = new GameConsole(null);
            St35Server server = new St35Server(ss, 35);
            RTSEngine host = new RTSEngine(server, null, (Fixed)10000L);
            int first = freePort();
            server.startListening(first);
            int port = freePort();
            server.startListening(port);
            Assert.ThrowsAny<SocketException>(() => new TcpClient("127.0.0.1", first));
            client.connect("127.0.0.1", port, 34);
            guest.setClient(client);
            Assert.True(step(() => console.getLastLines(5).Contains("A host verziója:35,a te verziód: 34"), host, guest));
            server.stopListening();
        }
    }
}
