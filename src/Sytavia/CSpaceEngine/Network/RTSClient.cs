/*
 * Client end of a TCP game session: connect opens a link that drops received packets into a
 * concurrent queue, and processPackets drains that queue, first handing each packet to the
 * subclass and then acting on pings, commands, timer syncs and game setup. Once a gamesetup_info
 * has arrived, mayRun lets the world run tick t only while t is below the host's last reported
 * timer, and each finished tick reports the client's own timer back.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;

namespace Sytavia.CSpaceEngine
{
    /// <summary>
    /// The side of the network that connects to a host. In a started game the world runs a tick
    /// only after the host has run it, and takes its command latency from the host.
    /// </summary>
    public abstract class RTSClient
    {
        protected object userData;
        protected RTSEngine engine;
        protected string name;
        protected int version;

        private TcpLink link;
        /// <summary>
        /// Handed to the TcpLink at connect; processPackets is the side that takes packets out.
        /// </summary>
        private ConcurrentQueue<KeyValuePair<TcpLink, NetworkPacket>> received = new ConcurrentQueue<KeyValuePair<TcpLink, NetworkPacket>>();
        private bool gameStarted;
        /// <summary>
        /// The host's world timer from its last timer_sync; ticks strictly below it may run.
        /// </summary>
        private long hostTimer;

        protected RTSClient(object userData, RTSEngine engine, string name, int version)
        {
            this.userData = userData;
            this.engine = engine;
            this.name = name;
            this.version = version;
        }

        /// <summary>
        /// Called on the window's thread, from the engine's tick.
        /// </summary>
        public abstract void onPacketReceived(NetworkPacket np);

        /// <summary>
        /// Throws when nothing listens there.
        /// </summary>
        public void connect(string host, int port, int version)
        {
            // The parameter version hides the field of the same name, so the value passed here is
            // what client_info carries, with the nick in chatMessage.
            link = new TcpLink(new TcpClient(host, port), received);
            NetworkPacket np = new NetworkPacket();
            np.type = NetworkPacket.PacketType.client_info;
            np.chatMessage = name;
            np.version = version;
            link.send(np);
            NetworkPacket hello = new NetworkPacket();
            hello.type = NetworkPacket.PacketType.chat_message;
            hello.chatMessage = "*** " + name + " csatlakozott.";
            link.send(hello);
        }

        public bool isConnected()
        {
            return link != null && !link.isClosed();
        }

        public void disconnect()
        {
            if (link != null)
                link.close();
        }

        public void sendPacketUp(NetworkPacket np)
        {
            link.send(np);
        }

        internal void sendCommand(CommandStruct c)
        {
            NetworkPacket np = new NetworkPacket();
            np.type = NetworkPacket.PacketType.game_command;
            np.command = c;
            link.send(np);
        }

        internal void processPackets()
        {
            KeyValuePair<TcpLink, NetworkPacket> item;
            while (received.TryDequeue(out item))
            {
                NetworkPacket np = item.Value;
                if (np == null)
                    continue;
                onPacketReceived(np);
                switch (np.type)
                {
                    case NetworkPacket.PacketType.packet_ping:
                        // A ping goes back unchanged, returning the sender's own timer to it.
                        link.send(np);
                        break;
                    case NetworkPacket.PacketType.game_command:
                        engine.receiveCommand(np.command);
                        break;
                    case NetworkPacket.PacketType.timer_sync:
                        hostTimer = np.timer;
                        engine.commandLatency = np.commandLatency;
                        break;
                    case NetworkPacket.PacketType.gamesetup_info:
                        // hostTimer restarts at 0, so mayRun holds every tick until the host's
                        // first timer_sync, and the host hears this client's timer at once.
                        gameStarted = true;
                        hostTimer = 0;
                        sendTimer();
                        break;
                }
            }
        }

        internal bool mayRun(int tick)
        {
            // Before game start, or after the link closes, every tick may run; otherwise with
            // hostTimer 10, ticks 0 to 9 run and tick 10 waits.
            return !gameStarted || link.isClosed() || tick < hostTimer;
        }

        internal void tickDone(int worldTimer)
        {
            // Before game start nothing is sent.
            if (gameStarted)
                sendTimer();
        }

        private void sendTimer()
        {
            NetworkPacket np = new NetworkPacket();
            np.type = NetworkPacket.PacketType.timer_sync;
            np.timer = engine.worldTimer;
            np.commandLatency = engine.commandLatency;
            link.send(np);
        }
    }
}
