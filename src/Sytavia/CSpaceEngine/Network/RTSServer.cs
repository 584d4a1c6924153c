using System;
using System.Collections.Generic;

namespace Sytavia.CSpaceEngine
{
    /// <summary>
    /// The host's side of the network.
    /// </summary>
    public abstract class RTSServer
    {
        protected object userData;
        protected int version;
        internal RTSEngine engine;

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
            throw new NotImplementedException();
        }

        public void stopListening()
        {
            throw new NotImplementedException();
        }

        public bool isNetworkingEnabled()
        {
            return false;
        }

        public void sendToAll(NetworkPacket np)
        {
            throw new NotImplementedException();
        }

        public void broadcastStartGame(int mapSize, uint seed1, uint seed2, int meteorCount, int unitCount)
        {
        }

        internal void broadcastPlayerInfo(List<PlayerBase> players)
        {
            throw new NotImplementedException();
        }

        internal void sendCommand(CommandStruct c, TcpLink except)
        {
            throw new NotImplementedException();
        }

        internal void processPackets()
        {
        }

        internal bool mayRun(int tick)
        {
            return true;
        }

        internal void tickDone(int worldTimer)
        {
        }
    }
}
