using Sytavia.CSpaceEngine.FixedArithmetic;

namespace Sytavia.CSpaceEngine
{
    /// <summary>
    /// What the peers send each other; the fields a packet type uses are set.
    /// </summary>
    public class NetworkPacket
    {
        public enum PacketType
        {
            CHAT,
            chat_message = CHAT,
            packet_ping,
            players_descriptor,
            gamesetup_info,
            version_mismatch,
            client_info,
            game_command,
            timer_sync
        }

        public class PlayerDescriptor
        {
            public string playerName;
            public byte red;
            public byte green;
            public byte blue;
            /// <summary>
            /// Bit 0 human, bit 1 computer, bit 2 network.
            /// </summary>
            public int playerType;
            public int playerTeam;
            public int playerId;
        }

        public class GameSetupInfo
        {
            public int mapSize;
            public uint seed1;
            public uint seed2;
            public int meteorCount;
            public int unitCount;
        }

        public PacketType type;
        public string chatMessage;
        public PlayerDescriptor[] players;
        public GameSetupInfo gameSetupInfo;
        /// <summary>
        /// The host's version and the client's, in client_info and version_mismatch.
        /// </summary>
        public int myVersion;
        public int version;
        /// <summary>
        /// The sender's world timer (timer_sync) or send time (packet_ping).
        /// </summary>
        public long timer;
        public int commandLatency;
        public CommandStruct command;
    }
}
