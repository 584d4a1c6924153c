using System;
using System.Collections.Generic;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.MathStuff;

namespace Sytavia.CSpaceEngine
{
    /// <summary>
    /// A player: its units, resources, researches and, for the player at this computer, the
    /// selection. Team -1 is neutral.
    /// </summary>
    public class PlayerBase
    {
        public delegate void TextDrawFunc(string text, float x, float y, object userData);

        /// <summary>
        /// The new selected flag of a unit from whether it is in the box or group (src) and its
        /// current flag (dst).
        /// </summary>
        public delegate bool SelectFunc(bool src, bool dst);

        private static Dictionary<int, PlayerBase> playersById = new Dictionary<int, PlayerBase>();
        private static int nextId = 0;

        protected string name;
        protected Vector3D color;
        protected bool humanControlled;
        protected bool computerControlled;
        protected bool network;
        protected int team;
        protected int id;
        protected Warehouse resources = new Warehouse();
        protected List<UnitBase> units = new List<UnitBase>();
        protected List<UnitBase> selectedUnits = new List<UnitBase>();
        protected Dictionary<UnitBase, bool> selectionData = new Dictionary<UnitBase, bool>();
        protected bool selectionChanged = true;
        /// <summary>
        /// A unit of another player whose stats show while nothing of this player is selected.
        /// </summary>
        protected UnitBase externalSelection;
        protected Dictionary<UnitBase, bool> visibleExternalUnits = new Dictionary<UnitBase, bool>();
        protected RTSEngine hoster;

        /// <summary>
        /// The finished researches' upgrades by the unit type they key, for the units to come.
        /// </summary>
        private List<KeyValuePair<Type, Upgrade>> upgrades = new List<KeyValuePair<Type, Upgrade>>();
        private int unitCounter;
        private bool hadUnits;
        private bool defeated;
        /// <summary>
        /// The computer player's plan, kept by the AI.
        /// </summary>
        internal object aiState;

        public PlayerBase(string name, Vector3D color, bool humanControlled, bool computerControlled, bool network, int team)
            : this(name, color, humanControlled, computerControlled, network, team, nextId)
        {
        }

        public PlayerBase(string name, Vector3D color, bool humanControlled, bool computerControlled, bool network, int team, int id)
        {
            this.name = name;
            this.color = color;
            this.humanControlled = humanControlled;
            this.computerControlled = computerControlled;
            this.network = network;
            this.team = team;
            this.id = id;
            playersById[id] = this;
            if (nextId <= id)
                nextId = id + 1;
        }

        /// <summary>
        /// Throws KeyNotFoundException for an id no player has.
        /// </summary>
        public static PlayerBase getPlayerById(int id)
        {
            return playersById[id];
        }

        public virtual void showUI(TextDrawFunc td, object userData)
        {
        }

        public virtual void updateGUI(object updateGUIData)
        {
        }

        protected virtual void onAttack()
        {
        }

        protected virtual void onDefate()
        {
        }

        public bool getHumanControlled()
        {
            return humanControlled;
        }

        internal bool getComputerControlled()
        {
            return computerControlled;
        }

        internal bool getNetwork()
        {
            return network;
        }

        internal int getTeam()
        {
            return team;
        }

        public Vector3D getColor()
        {
            return color;
        }

        public Warehouse getResources()
        {
            return resources;
        }

        public RTSEngine getEngine()
        {
            return hoster;
        }

        internal void setEngine(RTSEngine engine)
        {
            hoster = engine;
        }

        public int getId()
        {
            return id;
        }

        public string getName()
        {
            return name;
        }

        internal List<UnitBase> getUnits()
        {
            return units;
        }

        internal bool isSelected(UnitBase u)
        {
            bool selected;
            return u == externalSelection || (selectionData.TryGetValue(u, out selected) && selected);
        }

        /// <summary>
        /// Neither neutral nor on one team.
        /// </summary>
        internal bool isEnemyOf(PlayerBase other)
        {
            return other != null && other != this && team != -1 && other.team != -1 && team != other.team;
        }

        /// <summary>
        /// The worth of the units (their cost) and the stored resources; with team, of the whole
        /// team.
        /// </summary>
        public Fixed getScore(bool team)
        {
            if (team && hoster != null && this.team != -1)
            {
                Fixed sum = Fixed.ZERO;
                foreach (PlayerBase p in hoster.players)
                    if (p.team == this.team)
                        sum += p.getScore(false);
                return sum;
            }
            Fixed score = resources.total();
            foreach (UnitBase u in units)
                foreach (Fixed c in u.getCost())
                    score += c;
            return score;
        }

        /// <summary>
        /// Defeated: it had units and has none left; with team, every player of its team is.
        /// </summary>
        public bool isDefated(bool team)
        {
            if (team && hoster != null && this.team != -1)
                return hoster.players.TrueForAll(delegate(PlayerBase p) { return p.team != this.team || p.defeated; });
            return defeated;
        }

        /// <summary>
        /// A unit enters the world: it gets an id unique to this player and the upgrades the
        /// player's researches keyed to its type.
        /// </summary>
        public void addUnit(UnitBase u)
        {
            u.setId(id * 1000000 + ++unitCounter);
            units.Add(u);
            selectionData[u] = false;
            hadUnits = true;
            foreach (KeyValuePair<Type, Upgrade> kv in upgrades)
                if (kv.Key == u.GetType())
                    u.applyUpgrade(kv.Value);
        }

        internal void removeUnit(UnitBase u)
        {
            units.Remove(u);
            if (selectionData.Remove(u))
                updateSelectionList();
        }

        /// <summary>
        /// Every unit leaves; the unit ids, resources, researches and computer plan start again, as
        /// on every peer that builds the same world.
        /// </summary>
        internal void clearUnits()
        {
            units.Clear();
            selectionData.Clear();
            selectedUnits.Clear();
            externalSelection = null;
            selectionChanged = true;
            unitCounter = 0;
            defeated = false;
            resources = startingResources();
            upgrades.Clear();
            aiState = null;
        }

        protected virtual Warehouse startingResources()
        {
            return new Warehouse();
        }

        /// <summary>
        /// A finished research: its upgrades go to the units of the types they key, now and later.
        /// </summary>
        internal void research(Research r)
        {
            foreach (KeyValuePair<Type, Upgrade> kv in r.getUpgrades())
            {
                upgrades.Add(kv);
                foreach (UnitBase u in units)
                    if (u.GetType() == kv.Key)
                        u.applyUpgrade(kv.Value);
            }
        }

        internal void attacked()
        {
            onAttack();
        }

        /// <summary>
        /// Marks the player defeated once it had units and has none left.
        /// </summary>
        internal void checkDefeat()
        {
            if (hadUnits && !defeated && units.Count == 0)
            {
                defeated = true;
                onDefate();
            }
        }

        public void updateSelectionList()
        {
            selectedUnits.Clear();
            foreach (UnitBase u in units)
                if (selectionData[u])
                    selectedUnits.Add(u);
            selectionChanged = true;
        }

        public void forceUpdateGUI(object updateGUIData)
        {
            selectionChanged = true;
            updateGUI(updateGUIData);
        }

        /// <summary>
        /// Keeps selected only the units from start to end (exclusive) of the selection.
        /// </summary>
        public void selectRangeFromSelected(int start, int end)
        {
            for (int i = 0; i < selectedUnits.Count; i++)
                selectionData[selectedUnits[i]] = i >= start && i < end;
            updateSelectionList();
        }

        public void filterSelectedByType(Type t)
        {
            foreach (UnitBase u in selectedUnits)
                selectionData[u] = u.GetType() == t;
            updateSelectionList();
        }

        public void stopSelectedUnits()
        {
            if (selectedUnits.Count > 0 && hoster != null)
                hoster.orderSelected(this, UnitBase.Action.NONE, selectedUnits[0].getPosition(), -1);
        }

        /// <summary>
        /// Applies the mode to each unit of this player, src telling whether the unit is one the
        /// selection is about; the external selection goes.
        /// </summary>
        internal void select(Predicate<UnitBase> src, SelectFunc f)
        {
            foreach (UnitBase u in units)
                if (!u.projectile)
                    selectionData[u] = f(src(u), selectionData[u]);
            externalSelection = null;
            updateSelectionList();
            if (selectedUnits.Count > 0)
                selectedUnits[0].emitSelectionSound();
        }

        internal List<UnitBase> getSelectedUnits()
        {
            return selectedUnits;
        }

        internal void setExternalSelection(UnitBase u)
        {
            externalSelection = u;
            selectionChanged = true;
        }

        internal Dictionary<UnitBase, bool> getVisibleExternalUnits()
        {
            return visibleExternalUnits;
        }
    }
}
