using System;
using System.Collections.Generic;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.MathStuff;
using Sytavia.OGL;
using CSpaceEngine;

namespace Sytavia.CSpaceEngine
{
    /// <summary>
    /// The simulation: the players, the world timer, the orders waiting for their world time, and
    /// the selection of the player at this computer.
    /// </summary>
    public class RTSEngine
    {
        internal const int TICKS_PER_SECOND = 25;

        /// <summary>
        /// Handed to every unit the engine makes (the game's sprite list).
        /// </summary>
        public object userUnitData;
        public bool paused;
        /// <summary>
        /// Radius of the round map.
        /// </summary>
        public Fixed mapSize;
        public int worldTimer;
        /// <summary>
        /// Ticks between giving an order and carrying it out, the same on every peer.
        /// </summary>
        public int commandLatency = 2;
        public List<PlayerBase> players = new List<PlayerBase>();

        /// <summary>
        /// The kind of the last order given here (Attack, Move, another action or SET_RALLY_POINT),
        /// for the window to sound it; NONE once heard.
        /// </summary>
        public UnitBase.Action lastOrder = UnitBase.Action.NONE;

        private RTSServer server;
        private RTSClient client;
        private List<CommandStruct> pending = new List<CommandStruct>();
        private List<UnitBase> spawned = new List<UnitBase>();
        private int commandSequence;
        private int pauseAt = -1;

        public RTSEngine(RTSServer server, RTSClient client, Fixed mapSize)
        {
            this.server = server;
            this.client = client;
            this.mapSize = mapSize;
            if (server != null)
                server.engine = this;
        }

        public void setClient(RTSClient c)
        {
            client = c;
        }

        internal static int toTicks(Fixed seconds)
        {
            return (int)Fixed.round(seconds * TICKS_PER_SECOND);
        }

        /// <summary>
        /// The world stops when the timer reaches worldTime.
        /// </summary>
        public void setPauseAt(int worldTime)
        {
            pauseAt = worldTime;
        }

        private void adoptPlayers()
        {
            foreach (PlayerBase p in players)
                p.setEngine(this);
        }

        internal PlayerBase getHumanPlayer()
        {
            return players.Find(delegate(PlayerBase p) { return p.getHumanControlled(); });
        }

        internal PlayerBase findPlayer(int id)
        {
            return players.Find(delegate(PlayerBase p) { return p.getId() == id; });
        }

        internal UnitBase findUnit(int id)
        {
            foreach (PlayerBase p in players)
                foreach (UnitBase u in p.getUnits())
                    if (u.getId() == id)
                        return u;
            return null;
        }

        /// <summary>
        /// The nearest unit of the world, other than u, that passes the test.
        /// </summary>
        internal UnitBase findNearest(UnitBase u, Predicate<UnitBase> test)
        {
            UnitBase best = null;
            Fixed bestDistance = Fixed.ZERO;
            foreach (PlayerBase p in players)
                foreach (UnitBase other in p.getUnits())
                {
                    if (other == u || other.isDead() || other.vanished || !test(other))
                        continue;
                    VectorFixed d = other.getPosition() - u.getPosition();
                    Fixed distance = d.x * d.x + d.y * d.y;
                    if (best == null || distance < bestDistance)
                    {
                        best = other;
                        bestDistance = distance;
                    }
                }
            return best;
        }

        /// <summary>
        /// The nearest enemy unit that may be attacked unasked within u's line of sight.
        /// </summary>
        internal UnitBase findEnemyInSight(UnitBase u)
        {
            Fixed sight = u.getLineOfSight();
            UnitBase enemy = findNearest(u, delegate(UnitBase o) { return !o.projectile && o.isAutoAttackable() && u.getOwner().isEnemyOf(o.getOwner()); });
            if (enemy == null)
                return null;
            VectorFixed d = enemy.getPosition() - u.getPosition();
            return d.x * d.x + d.y * d.y <= sight * sight ? enemy : null;
        }

        /// <summary>
        /// A unit made during a tick joins its owner after the tick's units have moved.
        /// </summary>
        internal void spawn(UnitBase u)
        {
            spawned.Add(u);
        }

        /// <summary>
        /// One tick of the world, once the peers allow it: the due orders, the computer players,
        /// every unit, then the dead leave.
        /// </summary>
        public void control()
        {
            adoptPlayers();
            if (server != null)
                server.processPackets();
            if (client != null)
                client.processPackets();
            if (paused)
                return;
            if ((server != null && !server.mayRun(worldTimer)) || (client != null && !client.mayRun(worldTimer)))
                return;

            executeDueCommands();
            foreach (PlayerBase p in players)
                if (p.getComputerControlled())
                    AISystem.control(p, this);
            foreach (PlayerBase p in players)
                foreach (UnitBase u in p.getUnits().ToArray())
                    u.control(this);
            foreach (UnitBase u in spawned)
                u.getOwner().addUnit(u);
            spawned.Clear();
            removeDead();
            worldTimer++;
            if (worldTimer == pauseAt)
                paused = true;
            if (server != null)
                server.tickDone(worldTimer);
            if (client != null)
                client.tickDone(worldTimer);
        }

        private void removeDead()
        {
            List<UnitBase> gone = new List<UnitBase>();
            foreach (PlayerBase p in players)
                foreach (UnitBase u in p.getUnits())
                    if (u.isDead() || u.vanished)
                        gone.Add(u);
            foreach (UnitBase u in gone)
            {
                if (!u.vanished)
                    u.onDeath();
                u.getOwner().removeUnit(u);
                foreach (PlayerBase p in players)
                {
                    p.getVisibleExternalUnits().Remove(u);
                    if (p.isSelected(u))
                        p.setExternalSelection(null);
                }
            }
            foreach (PlayerBase p in players)
                if (p.getTeam() != -1)
                    p.checkDefeat();
        }

        /// <summary>
        /// Queues an order of this peer for commandLatency ticks later and sends it to the other
        /// peers, which carry it out at the same world time.
        /// </summary>
        public void addToPending(CommandStruct c)
        {
            PlayerBase me = getHumanPlayer();
            c.eventAt = worldTimer + commandLatency;
            c.issuerId = me != null ? me.getId() : -1;
            c.sequence = commandSequence++;
            pending.Add(c);
            if (server != null && server.isNetworkingEnabled())
                server.sendCommand(c, null);
            if (client != null)
                client.sendCommand(c);
        }

        /// <summary>
        /// An order another peer gave.
        /// </summary>
        internal void receiveCommand(CommandStruct c)
        {
            pending.Add(c);
        }

        private void executeDueCommands()
        {
            Predicate<CommandStruct> isDue = delegate(CommandStruct c) { return c.eventAt <= worldTimer; };
            List<CommandStruct> due = pending.FindAll(isDue);
            if (due.Count == 0)
                return;
            pending.RemoveAll(isDue);
            due.Sort(delegate(CommandStruct a, CommandStruct b)
            {
                if (a.eventAt != b.eventAt)
                    return a.eventAt.CompareTo(b.eventAt);
                if (a.issuerId != b.issuerId)
                    return a.issuerId.CompareTo(b.issuerId);
                return a.sequence.CompareTo(b.sequence);
            });
            foreach (CommandStruct c in due)
                executeCommand(c);
        }

        /// <summary>
        /// Carries out an order on the units it names.
        /// </summary>
        internal void executeCommand(CommandStruct c)
        {
            if (c.actionType == UnitBase.Action.PLACE_BUILDING)
            {
                placeBuilding(c);
                return;
            }
            if (c.selectedUnitIds == null)
                return;
            UnitBase targetUnit = c.targetUnitId >= 0 ? findUnit(c.targetUnitId) : null;
            foreach (int id in c.selectedUnitIds)
            {
                UnitBase u = findUnit(id);
                if (u == null || u.isDead())
                    continue;
                switch (c.actionType)
                {
                    case UnitBase.Action.TRAINUNIT:
                        if (u.getCurrentTrains() != null && c.targetUnitId < u.getCurrentTrains().Count)
                            u.queueTraining(u.getCurrentTrains()[c.targetUnitId]);
                        break;
                    case UnitBase.Action.TOGGLE_REPEAT_QUEUE:
                        u.toggleRepeatQueue();
                        break;
                    case UnitBase.Action.CANCEL_TRAINING:
                        u.cancelTraining(c.targetUnitId);
                        break;
                    case UnitBase.Action.SET_RALLY_POINT:
                        u.setRallyPoint(c.target);
                        break;
                    case UnitBase.Action.DELETE_UNIT:
                        u.kill();
                        break;
                    case UnitBase.Action.NONE:
                    case UnitBase.Action.Move:
                        u.order(c.actionType, c.target, null);
                        break;
                    default:
                        if (targetUnit != null && !targetUnit.isDead())
                            u.order(c.actionType, c.target, targetUnit);
                        break;
                }
            }
        }

        /// <summary>
        /// A building of the prototype starts as a construction site if its owner can pay for it.
        /// </summary>
        private void placeBuilding(CommandStruct c)
        {
            PlayerBase owner = findPlayer(c.relatedPlayerId);
            UnitBase prototype;
            if (owner == null || !UnitBase.prototypes.TryGetValue(c.targetUnitId, out prototype))
                return;
            if (!owner.getResources().pay(prototype.getCost()))
                return;
            UnitBase building = prototype.CloneFor(owner);
            building.enterWorld(c.target, c.angle, userUnitData, true);
            owner.addUnit(building);
        }

        /// <summary>
        /// Orders the selected units of the player through the pending list.
        /// </summary>
        internal void orderSelected(PlayerBase p, UnitBase.Action action, VectorFixed point, int targetId)
        {
            orderUnits(p, p.getSelectedUnits(), action, point, targetId);
        }

        private void orderUnits(PlayerBase p, List<UnitBase> units, UnitBase.Action action, VectorFixed point, int targetId)
        {
            if (units.Count == 0)
                return;
            CommandStruct c = new CommandStruct();
            c.actionType = action;
            c.angle = Fixed.ZERO;
            c.selectedUnitIds = units.ConvertAll(delegate(UnitBase u) { return u.getId(); }).ToArray();
            c.target = point;
            c.targetUnitId = targetId;
            c.relatedPlayerId = p.getId();
            addToPending(c);
        }

        /// <summary>
        /// The unit whose square holds the point, nearest first, among those passing the test.
        /// </summary>
        private UnitBase unitAt(Vector3D point, Predicate<UnitBase> test)
        {
            UnitBase best = null;
            double bestDistance = 0;
            foreach (PlayerBase p in players)
                foreach (UnitBase u in p.getUnits())
                {
                    Vector3D d = (Vector3D)u.getPosition() - point;
                    double distance = System.Math.Sqrt(d.x * d.x + d.y * d.y);
                    if (u.projectile || distance > (double)u.getSize() || !test(u))
                        continue;
                    if (best == null || distance < bestDistance)
                    {
                        best = u;
                        bestDistance = distance;
                    }
                }
            return best;
        }

        /// <summary>
        /// A right click at the point: each selected unit attacks an enemy there, harvests a
        /// harvestable unit there, builds or repairs an own unit there, or else moves there.
        /// </summary>
        public void issueCommand(Vector3D worldPoint)
        {
            PlayerBase p = getHumanPlayer();
            if (p == null || p.getSelectedUnits().Count == 0)
                return;
            UnitBase clicked = unitAt(worldPoint, delegate(UnitBase u) { return isVisible(p, u); });
            Dictionary<UnitBase.Action, List<UnitBase>> orders = new Dictionary<UnitBase.Action, List<UnitBase>>();
            foreach (UnitBase u in p.getSelectedUnits())
            {
                UnitBase.Action a = UnitBase.Action.Move;
                if (clicked != null && clicked != u)
                {
                    if (u.attacks() && p.isEnemyOf(clicked.getOwner()))
                        a = UnitBase.Action.Attack;
                    else if (u.canHarvest() && clicked.isHarvestable())
                        a = UnitBase.Action.Load;
                    else if (u.canBuild() && clicked.getOwner() == p && clicked.underConstruction())
                        a = UnitBase.Action.Build;
                    else if (u.canBuild() && clicked.getOwner() == p && clicked.getHitPoints() < clicked.getMaxHitPoints())
                        a = UnitBase.Action.Repair;
                }
                if (!orders.ContainsKey(a))
                    orders[a] = new List<UnitBase>();
                orders[a].Add(u);
            }
            foreach (KeyValuePair<UnitBase.Action, List<UnitBase>> kv in orders)
            {
                bool onUnit = kv.Key != UnitBase.Action.Move;
                orderUnits(p, kv.Value, kv.Key, onUnit ? clicked.getPosition() : (VectorFixed)worldPoint, onUnit ? clicked.getId() : -1);
            }
            if (orders.ContainsKey(UnitBase.Action.Attack))
                lastOrder = UnitBase.Action.Attack;
            else if (orders.ContainsKey(UnitBase.Action.Move))
                lastOrder = UnitBase.Action.Move;
            else
                lastOrder = UnitBase.Action.Load;
        }

        public void setRallyPoint(VectorFixed p)
        {
            PlayerBase h = getHumanPlayer();
            if (h == null || h.getSelectedUnits().Count == 0)
                return;
            orderSelected(h, UnitBase.Action.SET_RALLY_POINT, p, -1);
            lastOrder = UnitBase.Action.SET_RALLY_POINT;
        }

        /// <summary>
        /// Destroys the first selected unit.
        /// </summary>
        public void deleteOneSelected()
        {
            PlayerBase p = getHumanPlayer();
            if (p == null || p.getSelectedUnits().Count == 0)
                return;
            UnitBase u = p.getSelectedUnits()[0];
            orderUnits(p, new List<UnitBase> { u }, UnitBase.Action.DELETE_UNIT, u.getPosition(), -1);
        }

        private static bool inArea(UnitBase u, Vector3D c1, Vector3D c2)
        {
            Vector3D p = (Vector3D)u.getPosition();
            double margin = (double)u.getSize() * 0.707;
            return p.x + margin >= System.Math.Min(c1.x, c2.x) && p.x - margin <= System.Math.Max(c1.x, c2.x)
                && p.y + margin >= System.Math.Min(c1.y, c2.y) && p.y - margin <= System.Math.Max(c1.y, c2.y);
        }

        /// <summary>
        /// Selects with the mode the human player's units whose square meets the box; a click on
        /// another player's unit that selects nothing shows that unit's stats.
        /// </summary>
        public void selectUnits(Vector3D c1, Vector3D c2, PlayerBase.SelectFunc f)
        {
            PlayerBase p = getHumanPlayer();
            if (p == null)
                return;
            p.select(delegate(UnitBase u) { return inArea(u, c1, c2); }, f);
            if (p.getSelectedUnits().Count == 0)
                p.setExternalSelection(unitAt((c1 + c2) / 2, delegate(UnitBase u) { return u.getOwner() != p && isVisible(p, u); }));
        }

        /// <summary>
        /// Selects with the mode the human player's units in the area of the type of its unit at the
        /// point.
        /// </summary>
        public void selectSameTypeInArea(Vector3D min, Vector3D max, Vector3D at, PlayerBase.SelectFunc f)
        {
            PlayerBase p = getHumanPlayer();
            if (p == null)
                return;
            UnitBase clicked = unitAt(at, delegate(UnitBase u) { return u.getOwner() == p; });
            if (clicked == null)
                return;
            Type t = clicked.GetType();
            p.select(delegate(UnitBase u) { return u.GetType() == t && inArea(u, min, max); }, f);
        }

        /// <summary>
        /// The selected units of the human player form group n; nothing else stays in it.
        /// </summary>
        public void associateGroup(int n)
        {
            PlayerBase p = getHumanPlayer();
            if (p == null)
                return;
            foreach (UnitBase u in p.getUnits())
            {
                if (p.isSelected(u))
                    u.setGroupNumber(n);
                else if (u.isInGroup(n))
                    u.setGroupNumber(-1);
            }
            p.updateSelectionList();
        }

        public void selectGroup(int n, PlayerBase.SelectFunc f)
        {
            PlayerBase p = getHumanPlayer();
            if (p != null)
                p.select(delegate(UnitBase u) { return u.isInGroup(n); }, f);
        }

        /// <summary>
        /// Own and allied units and those of neutral players are always seen, others only within
        /// the line of sight of one of the player's units.
        /// </summary>
        private bool isVisible(PlayerBase p, UnitBase u)
        {
            if (!p.isEnemyOf(u.getOwner()))
                return true;
            Vector3D at = (Vector3D)u.getPosition();
            foreach (UnitBase own in p.getUnits())
            {
                Vector3D d = (Vector3D)own.getPosition() - at;
                double sight = (double)own.getLineOfSight();
                if (d.x * d.x + d.y * d.y <= sight * sight)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Draws the units the human player sees, its selection marked; without a human player,
        /// every unit.
        /// </summary>
        public void showUnits()
        {
            PlayerBase h = getHumanPlayer();
            if (h != null)
                h.getVisibleExternalUnits().Clear();
            foreach (PlayerBase p in players)
                foreach (UnitBase u in p.getUnits())
                {
                    if (h == null)
                        u.show(false);
                    else if (p == h)
                        u.show(h.isSelected(u));
                    else if (isVisible(h, u))
                    {
                        h.getVisibleExternalUnits()[u] = true;
                        u.show(h.isSelected(u));
                    }
                }
        }

        public void showUI(PlayerBase.TextDrawFunc td, object userData)
        {
            adoptPlayers();
            PlayerBase h = getHumanPlayer();
            if (h != null)
                h.showUI(td, userData);
        }

        /// <summary>
        /// A yellow cross on the target of each order given here that waits for its world time.
        /// </summary>
        public void drawPendingCommands(object userData)
        {
            PlayerBase h = getHumanPlayer();
            Texture.BindNone();
            OpenGLLibrary.glColor3f(1.0f, 1.0f, 0.0f);
            OpenGLLibrary.glBegin(OpenGLLibrary.GL_LINES);
            foreach (CommandStruct c in pending)
            {
                if (h == null || c.issuerId != h.getId() || c.actionType == UnitBase.Action.PLACE_BUILDING || c.selectedUnitIds == null)
                    continue;
                float x = (float)c.target.x;
                float y = (float)c.target.y;
                OpenGLLibrary.glVertex2f(x - 15, y);
                OpenGLLibrary.glVertex2f(x + 15, y);
                OpenGLLibrary.glVertex2f(x, y - 15);
                OpenGLLibrary.glVertex2f(x, y + 15);
            }
            OpenGLLibrary.glEnd();
        }

        public VectorFixed getHumanControlledUnitPosition()
        {
            PlayerBase h = getHumanPlayer();
            if (h == null || h.getUnits().Count == 0)
                return VectorFixed.NULL;
            return h.getUnits()[0].getPosition();
        }

        public void broadcastPlayerInfo()
        {
            if (server != null && server.isNetworkingEnabled())
                server.broadcastPlayerInfo(players);
        }

        /// <summary>
        /// Builds a world with n-fold rotational symmetry for the n players: the same starting
        /// units for each, and meteorCount meteors of each world unit type per player, owned by the
        /// neutral player. Every position comes from DeterministicRandom, so peers that seeded it
        /// alike build the same world.
        /// </summary>
        public void generateSimmetricWorld(UnitBase[] worldUnits, UnitBase[] playerUnits, int meteorCount, int unitCount)
        {
            adoptPlayers();
            pending.Clear();
            foreach (PlayerBase p in players)
                p.clearUnits();
            PlayerBase neutral = players.Find(delegate(PlayerBase p) { return p.getTeam() == -1; });
            if (neutral == null)
            {
                int id = 0;
                foreach (PlayerBase p in players)
                    id = System.Math.Max(id, p.getId() + 1);
                // Of the players' own kind, as every peer makes it from the player list.
                Type kind = players.Count > 0 ? players[0].GetType() : typeof(PlayerBase);
                neutral = (PlayerBase)Activator.CreateInstance(kind, "Világegyetem", new Vector3D(1, 1, 1), false, false, false, -1, id);
                players.Add(neutral);
                neutral.setEngine(this);
            }
            List<PlayerBase> actors = players.FindAll(delegate(PlayerBase p) { return p.getTeam() != -1; });
            int n = System.Math.Max(1, actors.Count);

            for (int i = 0; i < unitCount; i++)
                foreach (UnitBase prototype in playerUnits)
                {
                    Fixed radius = mapSize * (DeterministicRandom.nextFixed() * (Fixed)0.3 + (Fixed)0.5);
                    Fixed phi = DeterministicRandom.nextFixed() * Fixed.PI2 / n;
                    Fixed angle = DeterministicRandom.nextFixed() * Fixed.PI2 - Fixed.PI;
                    for (int k = 0; k < actors.Count; k++)
                        place(prototype, actors[k], radius, phi + Fixed.PI2 * k / n, angle + Fixed.PI2 * k / n);
                }
            for (int i = 0; i < meteorCount; i++)
                foreach (UnitBase prototype in worldUnits)
                {
                    Fixed radius = Fixed.sqrt(DeterministicRandom.nextFixed()) * mapSize * (Fixed)0.95;
                    Fixed phi = DeterministicRandom.nextFixed() * Fixed.PI2;
                    Fixed angle = DeterministicRandom.nextFixed() * Fixed.PI2 - Fixed.PI;
                    for (int k = 0; k < n; k++)
                        place(prototype, neutral, radius, phi + Fixed.PI2 * k / n, angle + Fixed.PI2 * k / n);
                }
        }

        private void place(UnitBase prototype, PlayerBase owner, Fixed radius, Fixed phi, Fixed angle)
        {
            UnitBase u = prototype.CloneFor(owner);
            u.enterWorld(new VectorFixed(radius * Fixed.cos(phi), radius * Fixed.sin(phi), Fixed.ZERO),
                Fixed.normalizeAngle(angle), userUnitData, false);
            owner.addUnit(u);
        }
    }
}
