using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Sytavia.CSpaceEngine
{
    /// <summary>
    /// One connection between two peers: the host's to a client, or a client's to its host. A
    /// thread of its own reads the packets into the owner's queue; a null packet there means the
    /// connection is gone.
    /// </summary>
    public class TcpLink
    {
        private TcpClient socket;
        private BinaryWriter writer;
        private volatile bool closed;

        /// <summary>
        /// What the host knows of the client at the other end: its nick, the world timer and
        /// command latency it last reported (timer -1: not yet in the game started), and the last
        /// ping round trip in milliseconds (-1 before the first).
        /// </summary>
        internal string nick;
        internal bool inGame;
        internal int timer = -1;
        internal int commandLatency = 2;
        internal long roundTrip = -1;

        internal TcpLink(TcpClient socket, ConcurrentQueue<KeyValuePair<TcpLink, NetworkPacket>> received)
        {
            this.socket = socket;
            socket.NoDelay = true;
            writer = new BinaryWriter(socket.GetStream());
            Thread reader = new Thread(delegate() { read(received); });
            reader.IsBackground = true;
            reader.Start();
        }

        private void read(ConcurrentQueue<KeyValuePair<TcpLink, NetworkPacket>> received)
        {
            try
            {
                BinaryReader r = new BinaryReader(socket.GetStream());
                while (true)
                    received.Enqueue(new KeyValuePair<TcpLink, NetworkPacket>(this, NetworkPacket.read(r)));
            }
            catch (Exception)
            {
                // The peer closed the connection, or close() did.
            }
            closed = true;
            received.Enqueue(new KeyValuePair<TcpLink, NetworkPacket>(this, null));
        }

        internal bool isClosed()
        {
            return closed;
        }

        internal void send(NetworkPacket np)
        {
            if (closed)
                return;
            try
            {
                lock (writer)
                {
                    np.write(writer);
                    writer.Flush();
                }
            }
            catch (IOException)
            {
                close();
            }
            catch (ObjectDisposedException)
            {
                close();
            }
        }

        internal void close()
        {
            closed = true;
            socket.Close();
        }
    }
}
