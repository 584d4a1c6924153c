/*
 * Turns the peers' messages into length-prefixed frames and back. write puts a type byte and then
 * only the fields that type uses into a memory buffer, then writes the buffer's length and bytes
 * to the stream. read takes one length, reads exactly that many bytes and decodes them through the
 * same switch on the type. The field order of each type must match between write and read, since
 * nothing on the wire names the fields. Game commands go through writeCommand and readCommand,
 * which carry Fixed values as their raw 64-bit integers, so they arrive bit for bit.
 */
using System.IO;
using Sytavia.CSpaceEngine.FixedArithmetic;

namespace Sytavia.CSpaceEngine
{
    /// <summary>
    /// What the peers send each other; the fields a packet type uses are set, and only those go
    /// on the wire.
    /// </summary>
    public class NetworkPacket
    {
        public enum PacketType
        {
            CHAT,
            /// <summary>
            /// chat_message has the same value as CHAT, so both go out as the same byte and both
            /// match the CHAT case.
            /// </summary>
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

        /// <summary>
        /// Sent as a single byte.
        /// </summary>
        public PacketType type;
        /// <summary>
        /// The chat line, or in client_info the client's nick.
        /// </summary>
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
        /// <summary>
        /// Carried only by timer_sync, after timer.
        /// </summary>
        public int commandLatency;
        /// <summary>
        /// Carried only by game_command, written field by field by writeCommand.
        /// </summary>
        public CommandStruct command;

        /// <summary>
        /// One frame: the length of the body, then the body.
        /// </summary>
        internal void write(BinaryWriter frame)
        {
            // The body is built in memory first because its length has to come before it in the
            // frame.
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            // The type byte leads every body, so read can choose its case before reading any
            // field.
            w.Write((byte)type);
            switch (type)
            {
                case PacketType.CHAT:
                    // Writing a null string would throw, so a null chat line goes out as the empty
                    // string and comes back as empty, not null.
                    w.Write(chatMessage == null ? "" : chatMessage);
                    break;
                case PacketType.packet_ping:
                    w.Write(timer);
                    break;
                case PacketType.timer_sync:
                    w.Write(timer);
                    w.Write(commandLatency);
                    break;
                // Both types share one layout: nick or text, then myVersion, then version.
                case PacketType.client_info:
                case PacketType.version_mismatch:
                    w.Write(chatMessage == null ? "" : chatMessage);
                    w.Write(myVersion);
                    w.Write(version);
                    break;
                case PacketType.gamesetup_info:
                    // gameSetupInfo must be set for this type.
                    w.Write(gameSetupInfo.mapSize);
                    w.Write(gameSetupInfo.seed1);
                    w.Write(gameSetupInfo.seed2);
                    w.Write(gameSetupInfo.meteorCount);
                    w.Write(gameSetupInfo.unitCount);
                    break;
                case PacketType.players_descriptor:
                    // The count comes first so read can size its array; players and each
                    // playerName must be set, as neither is checked.
                    w.Write(players.Length);
                    foreach (PlayerDescriptor pd in players)
                    {
                        w.Write(pd.playerName);
                        w.Write(pd.red);
                        w.Write(pd.green);
                        w.Write(pd.blue);
                        w.Write(pd.playerType);
                        w.Write(pd.playerTeam);
                        w.Write(pd.playerId);
                    }
                    break;
                case PacketType.game_command:
                    writeCommand(w, command);
                    break;
            }
            // GetBuffer returns the stream's whole internal array, which can be longer than what
            // was written, so only body.Length bytes are copied.
            frame.Write((int)body.Length);
            frame.Write(body.GetBuffer(), 0, (int)body.Length);
        }

        /// <summary>
        /// Reads one frame; throws at the end of the stream.
        /// </summary>
        internal static NetworkPacket read(BinaryReader frame)
        {
            // The body is cut out by its length first, so decoding can never run into the next
            // frame; a type with no case comes back with only its type set.
            BinaryReader r = new BinaryReader(new MemoryStream(frame.ReadBytes(frame.ReadInt32())));
            NetworkPacket np = new NetworkPacket();
            np.type = (PacketType)r.ReadByte();
            switch (np.type)
            {
                case PacketType.CHAT:
                    np.chatMessage = r.ReadString();
                    break;
                case PacketType.packet_ping:
                    np.timer = r.ReadInt64();
                    break;
                case PacketType.timer_sync:
                    np.timer = r.ReadInt64();
                    np.commandLatency = r.ReadInt32();
                    break;
                case PacketType.client_info:
                case PacketType.version_mismatch:
                    np.chatMessage = r.ReadString();
                    np.myVersion = r.ReadInt32();
                    np.version = r.ReadInt32();
                    break;
                case PacketType.gamesetup_info:
                    np.gameSetupInfo = new GameSetupInfo();
                    np.gameSetupInfo.mapSize = r.ReadInt32();
                    np.gameSetupInfo.seed1 = r.ReadUInt32();
                    np.gameSetupInfo.seed2 = r.ReadUInt32();
                    np.gameSetupInfo.meteorCount = r.ReadInt32();
                    np.gameSetupInfo.unitCount = r.ReadInt32();
                    break;
                case PacketType.players_descriptor:
                    // The array is sized straight from the count write put first.
                    np.players = new PlayerDescriptor[r.ReadInt32()];
                    for (int i = 0; i < np.players.Length; i++)
                    {
                        PlayerDescriptor pd = new PlayerDescriptor();
                        pd.playerName = r.ReadString();
                        pd.red = r.ReadByte();
                        pd.green = r.ReadByte();
                        pd.blue = r.ReadByte();
                        pd.playerType = r.ReadInt32();
                        pd.playerTeam = r.ReadInt32();
                        pd.playerId = r.ReadInt32();
                        np.players[i] = pd;
                    }
                    break;
                case PacketType.game_command:
                    np.command = readCommand(r);
                    break;
            }
            return np;
        }

        private static void writeCommand(BinaryWriter w, CommandStruct c)
        {
            w.Write((int)c.actionType);
            // angle and target travel as raw Fixed integers, so no rounding through double happens
            // on the way.
            w.Write(c.angle.raw);
            w.Write(c.eventAt);
            // -1 stands for a null id array and 0 for an empty one, so readCommand can give back
            // exactly what was sent.
            w.Write(c.selectedUnitIds != null ? c.selectedUnitIds.Length : -1);
            if (c.selectedUnitIds != null)
                foreach (int id in c.selectedUnitIds)
                    w.Write(id);
            w.Write(c.target.x.raw);
            w.Write(c.target.y.raw);
            w.Write(c.target.z.raw);
            w.Write(c.targetUnitId);
            w.Write(c.relatedPlayerId);
            w.Write(c.issuerId);
            w.Write(c.sequence);
        }

        private static CommandStruct readCommand(BinaryReader r)
        {
            CommandStruct c = new CommandStruct();
            // Fields are read in writeCommand's order: action, angle, eventAt, ids, target x, y
            // and z, targetUnitId, relatedPlayerId, issuerId, sequence.
            c.actionType = (UnitBase.Action)r.ReadInt32();
            c.angle = Fixed.fromRaw(r.ReadInt64());
            c.eventAt = r.ReadInt32();
            int count = r.ReadInt32();
            // Any negative count leaves selectedUnitIds null.
            if (count >= 0)
            {
                c.selectedUnitIds = new int[count];
                for (int i = 0; i < count; i++)
                    c.selectedUnitIds[i] = r.ReadInt32();
            }
            c.target = new VectorFixed(Fixed.fromRaw(r.ReadInt64()), Fixed.fromRaw(r.ReadInt64()), Fixed.fromRaw(r.ReadInt64()));
            c.targetUnitId = r.ReadInt32();
            c.relatedPlayerId = r.ReadInt32();
            c.issuerId = r.ReadInt32();
            c.sequence = r.ReadInt32();
            return c;
        }
    }
}
