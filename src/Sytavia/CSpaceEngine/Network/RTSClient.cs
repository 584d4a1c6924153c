using System;

namespace Sytavia.CSpaceEngine
{
    /// <summary>
    /// The side of the network that connects to a host.
    /// </summary>
    public abstract class RTSClient
    {
        protected object userData;
        protected RTSEngine engine;
        protected string name;
        protected int version;

        protected RTSClient(object userData, RTSEngine engine, string name, int version)
        {
            this.userData = userData;
            this.engine = engine;
            this.name = name;
            this.version = version;
        }

        public abstract void onPacketReceived(NetworkPacket np);

        public void connect(string host, int port, int version)
        {
            throw new NotImplementedException();
        }

        public void sendPacketUp(NetworkPacket np)
        {
            throw new NotImplementedException();
        }

        internal void sendCommand(CommandStruct c)
        {
            throw new NotImplementedException();
        }

        internal void processPackets()
        {
            throw new NotImplementedException();
        }

        internal bool mayRun(int tick)
        {
            throw new NotImplementedException();
        }

        internal void tickDone(int worldTimer)
        {
            throw new NotImplementedException();
        }
    }
}
