/*
 * A game client that handles packets from the host by updating the shared engine and game window
 * and writing notices to the console. Packets carry chat, the player list, the world setup or a
 * version warning. A setup packet reseeds the random source and rebuilds the world, then centres
 * the view on the human-controlled unit.
 */
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.MathStuff;

namespace SpaceTactics35
{
    class St35Client:RTSClient
    {
        internal class ClientStruct
        {
            public GameConsole gc;
            public St35Window gameWindow;
        }

        public St35Client(object ud,RTSEngine e,string name,int version)
            :base(ud,e,name,version)
        {
        }

        public override void onPacketReceived(NetworkPacket np)
        {
            // userData must be a ClientStruct, because the constructor's ud argument is cast here
            // for every packet.
            ClientStruct data = (ClientStruct)userData;

            switch (np.type)
            { 
                case NetworkPacket.PacketType.chat_message:
                        data.gc.putString(np.chatMessage);
                break;
                case NetworkPacket.PacketType.players_descriptor:
                        NetworkPacket.PlayerDescriptor[] pa = np.players;
                        // The list is rebuilt from scratch, so any player missing from this packet
                        // is dropped.
                        engine.players.Clear();
                        foreach (NetworkPacket.PlayerDescriptor pd in pa)
                        {
                            // Colour bytes become 0–1 components, and bits 1, 2 and 4 of
                            // playerType are passed as three separate flags.
                            Player pl = new Player(pd.playerName, new Vector3D(pd.red / 255.0, pd.green / 255.0, pd.blue / 255.0), ((pd.playerType & 1) != 0), ((pd.playerType & 2) != 0), ((pd.playerType & 4) != 0), pd.playerTeam, pd.playerId);
                            engine.players.Add(pl);
                        }
                        data.gc.putString("*** Játékosinfók érkeztek a szervertől.");
                        break;
                case NetworkPacket.PacketType.gamesetup_info:
                {
                    // Seeding comes before world generation, so the generator draws from the
                    // sequence these seeds define.
                    DeterministicRandom.setSeed(np.gameSetupInfo.seed1, np.gameSetupInfo.seed2);

                    engine.worldTimer = 0;
                    engine.mapSize = np.gameSetupInfo.mapSize;
                    engine.generateSimmetricWorld(St35Window.worldUnits.ToArray(), St35Window.playerUnits.ToArray(), np.gameSetupInfo.meteorCount, np.gameSetupInfo.unitCount);
                    data.gameWindow.setMapSize(np.gameSetupInfo.mapSize);
                    data.gc.putString("*** A szerver játékindítási adatokat küldött.");
                    // This is read after generation, so the position comes from the newly built
                    // world.
                    VectorFixed v = engine.getHumanControlledUnitPosition();
                    data.gameWindow.setCenter(v);

                }
                break;
                case NetworkPacket.PacketType.version_mismatch:
                    data.gc.putString("!!! A szerver verzió különbséget érzékelt, Nem biztos, hogy a játék működése zökkenőmentes lesz.\r\nA host verziója:"+np.myVersion+",a te verziód: "+np.version);
                break;
            }
        }
    }
}
