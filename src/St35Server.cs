/*
 * A game host that writes incoming chat to its console and plays a sound on each new connection
 * before the base connect handling runs.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Sytavia.CSpaceEngine;
using Sytavia.OAL;

namespace SpaceTactics35
{
    class St35Server:RTSServer
    {
        KeyValuePair<int, TcpLink> slowest = new KeyValuePair<int, TcpLink>(0, null);
        public class ServerStruct
        {
            public GameConsole console;
            public OpenALAdvBuffer connectSound;

        }

        public St35Server(ServerStruct userData,int version)
            :base(userData,version)
        {
        }

        /// <summary>
        /// Ping packets are the only type answered with false; chat and every other type return
        /// true.
        /// </summary>
        protected override bool onPacketReceived(NetworkPacket np, TcpLink link)
        {
            ServerStruct data = (ServerStruct)userData;

            switch (np.type)
            {
                case NetworkPacket.PacketType.chat_message:
                    data.console.putString(np.chatMessage);

                    return true;
                case NetworkPacket.PacketType.packet_ping:
                    return false;

            }
            return true;
        }

        protected override void onConnect()
        {
            ServerStruct data = (ServerStruct)userData;
            // The sound plays at the origin before base.onConnect runs.
            SFXSystem.SoundEffect(data.connectSound, new Sytavia.MathStuff.Vector3D(0, 0, 0));
            base.onConnect();
        }
    }
}
