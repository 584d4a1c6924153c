using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Sytavia.MathStuff;

namespace Sytavia.CSpaceEngine
{
    /// <summary>
    /// The host's side of the network: it accepts the clients, relays their chat and orders, pings
    /// them to set the command latency, and keeps the world timers of a started game in step.
    /// </summary>
    public abstract class RTSServer
    {
        private const int PING_INTERVAL = 1000;
        private const int TICK_MILLISECONDS = 1000 / RTSEngine.TICKS_PER_SECOND;
        private const int MIN_LATENCY = 2;

        protected object userData;
        protected int version;
        internal RTSEngine engine;

        private TcpListener listener;
        /// <summary>
        /// The clients that have sent their client_info; used on the window's thread only.
        /// </summary>
        private List<TcpLink> links = new List<TcpLink>();
        private ConcurrentQueue<KeyValuePair<TcpLink, NetworkPacket>> received = new ConcurrentQueue<KeyValuePair<TcpLink, NetworkPacket>>();
        private Stopwatch clock = Stopwatch.StartNew();
        private long lastPing;
        private bool gameStarted;

        protected RTSServer(object userData, int version)
        {
            this.userData = userData;
            this.version = version;
        }

        protected virtual bool onPacketReceived(NetworkPacket np, TcpLink link)
        {
            return true;
        }

        protected virtual void onConnect()
        {
        }

        /// <summary>
        /// Starts accepting clients on the port; throws if the port cannot be listened on.
        /// </summary>
        public void startListening(int port)
        {
            TcpListener l = new TcpListener(IPAddress.Any, port);
            l.Start();
            if (listener != null)
                listener.Stop();
            listener = l;
            Thread acceptor = new Thread(delegate() { accept(l); });
            acceptor.IsBackground = true;
            acceptor.Start();
        }

        private void accept(TcpListener l)
        {
            try
            {
                while (true)
                    new TcpLink(l.AcceptTcpClient(), received);
            }
            catch (SocketException)
            {
                // stopListening
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void stopListening()
        {
            if (listener == null)
                return;
            listener.Stop();
            listener = null;
            foreach (TcpLink link in links)
                link.close();
            links.Clear();
            gameStarted = false;
        }

        public bool isNetworkingEnabled()
        {
            return listener != null;
        }

        public void sendToAll(NetworkPacket np)
        {
            foreach (TcpLink link in links)
                link.send(np);
        }

        public void broadcastStartGame(int mapSize, uint seed1, uint seed2, int meteorCount, int unitCount)
        {
            NetworkPacket np = new NetworkPacket();
            np.type = NetworkPacket.PacketType.gamesetup_info;
            np.gameSetupInfo = new NetworkPacket.GameSetupInfo();
            np.gameSetupInfo.mapSize = mapSize;
            np.gameSetupInfo.seed1 = seed1;
            np.gameSetupInfo.seed2 = seed2;
            np.gameSetupInfo.meteorCount = meteorCount;
            np.gameSetupInfo.unitCount = unitCount;
            sendToAll(np);
            gameStarted = true;
            foreach (TcpLink link in links)
            {
                link.inGame = true;
                link.timer = -1;
                link.commandLatency = MIN_LATENCY;
            }
        }

        /// <summary>
        /// Each client gets the list with the player of its nick as its human player.
        /// </summary>
        internal void broadcastPlayerInfo(List<PlayerBase> players)
        {
            foreach (TcpLink link in links)
            {
                NetworkPacket np = new NetworkPacket();
                np.type = NetworkPacket.PacketType.players_descriptor;
                np.players = players.ConvertAll(delegate(PlayerBase p) { return describe(p, link.nick); }).ToArray();
                link.send(np);
            }
        }

        private static NetworkPacket.PlayerDescriptor describe(PlayerBase p, string nick)
        {
            NetworkPacket.PlayerDescriptor pd = new NetworkPacket.PlayerDescriptor();
            Vector3D c = p.getColor();
            pd.playerName = p.getName();
            pd.red = (byte)System.Math.Round(c.x * 255);
            pd.green = (byte)System.Math.Round(c.y * 255);
            pd.blue = (byte)System.Math.Round(c.z * 255);
            if (p.getComputerControlled())
                pd.playerType = 2;
            else if (p.getHumanControlled() || p.getNetwork())
                pd.playerType = p.getName() == nick ? 1 : 4;
            pd.playerTeam = p.getTeam();
            pd.playerId = p.getId();
            return pd;
        }

        internal void sendCommand(CommandStruct c, TcpLink except)
        {
            NetworkPacket np = new NetworkPacket();
            np.type = NetworkPacket.PacketType.game_command;
            np.command = c;
            foreach (TcpLink link in links)
                if (link != except)
                    link.send(np);
        }

        internal void processPackets()
        {
            KeyValuePair<TcpLink, NetworkPacket> item;
            while (received.TryDequeue(out item))
                handle(item.Key, item.Value);
            if (listener == null)
                return;
            if (clock.ElapsedMilliseconds - lastPing >= PING_INTERVAL)
            {
                lastPing = clock.ElapsedMilliseconds;
                NetworkPacket ping = new NetworkPacket();
                ping.type = NetworkPacket.PacketType.packet_ping;
                ping.timer = lastPing;
                sendToAll(ping);
            }
            updateLatency();
        }

        private void handle(TcpLink link, NetworkPacket np)
        {
            if (np == null)
            {
                links.Remove(link);
                return;
            }
            if (np.type == NetworkPacket.PacketType.packet_ping)
                link.roundTrip = clock.ElapsedMilliseconds - np.timer;
            if (!onPacketReceived(np, link))
                return;
            switch (np.type)
            {
                case NetworkPacket.PacketType.client_info:
                    if (listener == null)
                    {
                        link.close();
                        return;
                    }
                    link.nick = np.chatMessage;
                    links.Add(link);
                    if (np.version != version)
                    {
                        NetworkPacket mismatch = new NetworkPacket();
                        mismatch.type = NetworkPacket.PacketType.version_mismatch;
                        mismatch.myVersion = version;
                        mismatch.version = np.version;
                        link.send(mismatch);
                    }
                    onConnect();
                    break;
                case NetworkPacket.PacketType.CHAT:
                    sendToAll(np);
                    break;
                case NetworkPacket.PacketType.game_command:
                    engine.receiveCommand(np.command);
                    sendCommand(np.command, link);
                    break;
                case NetworkPacket.PacketType.timer_sync:
                    // Until the client has started this game too, it reports the timer of the one
                    // before; its first report in this one is 0.
                    if (link.timer >= 0 || np.timer == 0)
                    {
                        link.timer = (int)np.timer;
                        link.commandLatency = np.commandLatency;
                    }
                    break;
            }
        }

        /// <summary>
        /// The latency follows the slowest round trip. A client may give orders with the latency it
        /// last reported or with the one sent since, so in a game a change waits until every client
        /// has reported its first timer and the current latency, and a smaller one until no order
        /// of a client can fall due at a tick already run here.
        /// </summary>
        private void updateLatency()
        {
            long slowest = -1;
            foreach (TcpLink link in links)
                slowest = System.Math.Max(slowest, link.roundTrip);
            if (slowest < 0)
                return;
            int wanted = System.Math.Max(MIN_LATENCY, (int)((slowest + TICK_MILLISECONDS - 1) / TICK_MILLISECONDS) + 1);
            if (wanted == engine.commandLatency)
                return;
            foreach (TcpLink link in links)
                if (link.inGame && (link.timer < 0 || link.commandLatency != engine.commandLatency || engine.worldTimer > link.timer + wanted))
                    return;
            engine.commandLatency = wanted;
        }

        /// <summary>
        /// Tick T waits until every client in the game has reported a timer that makes its orders
        /// for T certain to have arrived.
        /// </summary>
        internal bool mayRun(int tick)
        {
            if (!gameStarted)
                return true;
            foreach (TcpLink link in links)
                if (link.inGame && tick >= System.Math.Max(link.timer, 0) + System.Math.Min(link.commandLatency, engine.commandLatency))
                    return false;
            return true;
        }

        internal void tickDone(int worldTimer)
        {
            if (listener == null)
                return;
            NetworkPacket np = new NetworkPacket();
            np.type = NetworkPacket.PacketType.timer_sync;
            np.timer = worldTimer;
            np.commandLatency = engine.commandLatency;
            sendToAll(np);
        }
    }
}
