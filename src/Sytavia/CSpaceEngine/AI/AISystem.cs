/*
 * Derives a tech tree by reflection over the engine's unit and research types, plans the quickest
 * way to get units on it, and runs computer players. getTemplates makes one cached instance per
 * concrete type. collectEdges walks outwards from a player's units through what they train and
 * what researches add or remove, and generateUnitTree turns those edges into node links. makePlan
 * relaxes arrival times over the edges until none improves, then walks back along the chosen edges
 * to build ordered steps. control uses these plans on its periodic turns to issue harvest, build,
 * train and attack commands through the engine.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;

namespace CSpaceEngine
{
    /// <summary>
    /// The tech tree, plans on it, and the computer players.
    /// </summary>
    public static class AISystem
    {
        /// <summary>
        /// A computer player acts only on ticks where worldTimer plus its id is a multiple of 25.
        /// For example, player 3 acts at timer 22, 47 and so on, so players with different ids act
        /// on different ticks.
        /// </summary>
        private const int AI_PERIOD = 25;
        /// <summary>
        /// Target number of harvesters, counting those still in training.
        /// </summary>
        private const int GATHERER_COUNT = 6;
        /// <summary>
        /// At most this many gatherers are sent to each construction site.
        /// </summary>
        private const int BUILDER_COUNT = 3;
        /// <summary>
        /// Armed units needed before an attack is ordered.
        /// </summary>
        private const int ATTACK_SIZE = 5;

        /// <summary>
        /// One template per type, made once: making them runs the types' static setup.
        /// </summary>
        private static Dictionary<Type, ITrainable> templates;

        /// <summary>
        /// The parent makes the child; with a research, the research adds the child to the
        /// parent's list (or, removed, takes it off).
        /// </summary>
        private class Edge
        {
            public Type parent;
            public Type child;
            public Research research;
            public bool removed;
        }

        /// <summary>
        /// One line of a plan: count copies of item made at a unit of type at. time is the duration
        /// of one copy, and building marks items that a builder places rather than ones a queue
        /// trains.
        /// </summary>
        private class Step
        {
            public ITrainable item;
            public Type at;
            public int count;
            public Fixed time;
            public bool building;
        }

        /// <summary>
        /// time is when the last goal unit is ready. cost adds the cost of every step's item, count
        /// times.
        /// </summary>
        private class Plan
        {
            public List<Step> steps = new List<Step>();
            public Fixed time;
            public Warehouse cost = new Warehouse();
        }

        /// <summary>
        /// Kept on the player in aiState. goal is picked once; phase is the text that aiStatusText
        /// shows.
        /// </summary>
        private class AIState
        {
            public Type goal;
            public string phase = "kezdés";
        }

        /// <summary>
        /// Each node wraps the cached template of its type, so trees made by separate calls share
        /// the same ITrainable instances.
        /// </summary>
        public static BijectiveDictionary<Type, UnitTreeNode> loadUnitTreeNodes(PlayerBase p)
        {
            BijectiveDictionary<Type, UnitTreeNode> nodes = new BijectiveDictionary<Type, UnitTreeNode>();
            foreach (KeyValuePair<Type, ITrainable> kv in getTemplates())
                nodes.Add(kv.Key, new UnitTreeNode(kv.Value));
            return nodes;
        }

        private static Dictionary<Type, ITrainable> getTemplates()
        {
            // After the first call the cached dictionary is returned, so the scan and the
            // construction happen only once.
            if (templates != null)
                return templates;
            List<Type> types = new List<Type>();
            // Only the assembly that defines UnitBase is scanned, and only concrete subclasses of
            // UnitBase or Research are kept.
            foreach (Type t in typeof(UnitBase).Assembly.GetTypes())
                if (!t.IsAbstract && (t.IsSubclassOf(typeof(UnitBase)) || t.IsSubclassOf(typeof(Research))))
                    types.Add(t);
            // Sorting by full name makes the construction order independent of the order
            // reflection returns types in.
            types.Sort(delegate(Type a, Type b) { return string.CompareOrdinal(a.FullName, b.FullName); });
            Dictionary<Type, ITrainable> result = new Dictionary<Type, ITrainable>();
            foreach (Type t in types)
            {
                bool unit = t.IsSubclassOf(typeof(UnitBase));
                foreach (ConstructorInfo c in t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Units need a constructor with five parameters and researches one with none.
                    // Only the first matching constructor is tried, and the loop stops after it
                    // whether or not it throws.
                    int n = c.GetParameters().Length;
                    if (unit ? n != 5 : n != 0)
                        continue;
                    // A base type that cannot stand alone (a missile base without a texture) is
                    // left out.
                    try
                    {
                        // Researches are invoked with a null argument array, which suits their
                        // parameterless constructor.
                        result[t] = (ITrainable)c.Invoke(unit ? new object[] { VectorFixed.NULL, Fixed.ZERO, true, null, null } : null);
                    }
                    catch (TargetInvocationException)
                    {
                    }
                    break;
                }
            }
            templates = result;
            return result;
        }

        private static UnitTreeNode getNode(BijectiveDictionary<Type, UnitTreeNode> nodes, Type t)
        {
            UnitTreeNode n;
            nodes.TryGetValue(t, out n);
            return n;
        }

        /// <summary>
        /// What the player's units of the type train (their lists show its finished researches);
        /// the template's list for a type it has none of, and for no player.
        /// </summary>
        private static List<ITrainable> getTrainsOf(PlayerBase p, Type t, UnitBase template)
        {
            List<ITrainable> trains = new List<ITrainable>();
            bool own = false;
            if (p != null)
                foreach (UnitBase u in p.getUnits())
                    if (u.GetType() == t && !u.projectile && u.getCurrentTrains() != null)
                    {
                        own = true;
                        trains.AddRange(u.getCurrentTrains());
                    }
            // The template's list is used for types the player owns none of, and when there is no
            // player. With several owned units of one type, their lists are joined, so duplicate
            // children can appear; addEdge drops the repeats.
            if (!own && template.getCurrentTrains() != null)
                trains.AddRange(template.getCurrentTrains());
            return trains;
        }

        private static void addEdge(List<Edge> edges, Type parent, Type child, Research research, bool removed)
        {
            // An edge equal in all four fields is not stored twice.
            if (edges.Exists(delegate(Edge e) { return e.parent == parent && e.child == child && e.research == research && e.removed == removed; }))
                return;
            Edge edge = new Edge();
            edge.parent = parent;
            edge.child = child;
            edge.research = research;
            edge.removed = removed;
            edges.Add(edge);
        }

        /// <summary>
        /// Every way of making something, from the player's unit types (all types for no player);
        /// reached gets the types so reached, in order.
        /// </summary>
        private static List<Edge> collectEdges(PlayerBase p, BijectiveDictionary<Type, UnitTreeNode> nodes, List<Type> reached)
        {
            List<Edge> edges = new List<Edge>();
            // With no player every type starts as reached. Otherwise only the non-projectile unit
            // types the player owns that have a node start as reached.
            if (p == null)
                reached.AddRange(nodes.Keys);
            else
                foreach (UnitBase u in p.getUnits())
                    if (!u.projectile && !reached.Contains(u.GetType()) && getNode(nodes, u.GetType()) != null)
                        reached.Add(u.GetType());
            List<Research> researches = new List<Research>();
            // applied records each research and target pair already expanded, so each upgrade adds
            // its edges once even though researches are scanned again after every round.
            HashSet<Tuple<Type, Type>> applied = new HashSet<Tuple<Type, Type>>();
            int i = 0;
            // Each round has two parts. The inner loop expands every newly reached type by what it
            // trains, setting researches aside. Then the researches' upgrades are applied to
            // reached targets, which can reach more types. The loop ends when a round reaches
            // nothing new.
            while (i < reached.Count)
            {
                for (; i < reached.Count; i++)
                {
                    UnitTreeNode node = getNode(nodes, reached[i]);
                    // A research trains nothing itself, so it is only gathered for the upgrade
                    // pass.
                    if (node.unit is Research)
                    {
                        researches.Add((Research)node.unit);
                        continue;
                    }
                    foreach (ITrainable t in getTrainsOf(p, reached[i], (UnitBase)node.unit))
                        reach(nodes, reached, edges, reached[i], t, null, false);
                }
                foreach (Research r in researches)
                    foreach (KeyValuePair<Type, Upgrade> kv in r.getUpgrades())
                    {
                        // An upgrade applies only once its target type has been reached. If the
                        // target is reached in a later round, the pair is still unrecorded and is
                        // applied then.
                        if (!reached.Contains(kv.Key) || !applied.Add(Tuple.Create(r.GetType(), kv.Key)))
                            continue;
                        if (kv.Value.newStuff != null)
                            foreach (ITrainable t in kv.Value.newStuff)
                                reach(nodes, reached, edges, kv.Key, t, r, false);
                        // Removed children get an edge marked removed, but that edge does not make
                        // them reached.
                        if (kv.Value.removedStuff != null)
                            foreach (ITrainable t in kv.Value.removedStuff)
                                reach(nodes, reached, edges, kv.Key, t, r, true);
                    }
            }
            return edges;
        }

        private static void reach(BijectiveDictionary<Type, UnitTreeNode> nodes, List<Type> reached, List<Edge> edges, Type parent, ITrainable child, Research r, bool removed)
        {
            // Children without a node, such as types whose template could not be made, are
            // skipped.
            Type t = child.GetType();
            if (getNode(nodes, t) == null)
                return;
            addEdge(edges, parent, t, r, removed);
            if (!removed && !reached.Contains(t))
                reached.Add(t);
        }

        public static BijectiveDictionary<Type, UnitTreeNode> generateUnitTree(PlayerBase p, BijectiveDictionary<Type, UnitTreeNode> nodes = null)
        {
            // With no nodes given, fresh nodes are made. Given nodes are reset and linked again in
            // place.
            if (nodes == null)
                nodes = loadUnitTreeNodes(p);
            foreach (UnitTreeNode n in nodes.Values)
            {
                n.childNodes.Clear();
                n.prerequisitments.Clear();
                n.deprecatedBy.Clear();
                n.wayOfCreation = CreationInfo.STARTING;
            }
            List<Type> reached = new List<Type>();
            foreach (Edge e in collectEdges(p, nodes, reached))
            {
                UnitTreeNode parent = getNode(nodes, e.parent);
                UnitTreeNode child = getNode(nodes, e.child);
                // A removal only records the research in the child's deprecatedBy list; it does
                // not unlink any parent.
                if (e.removed)
                {
                    if (!child.deprecatedBy.Contains(e.research))
                        child.deprecatedBy.Add(e.research);
                    continue;
                }
                if (!parent.childNodes.Contains(child))
                    parent.childNodes.Add(child);
                // What some parent makes without a research needs none.
                if (e.research == null)
                {
                    // Once any edge makes the child without a research, it stays NEWLY_CREATED
                    // with no prerequisites, and later research edges skip it. For example, A
                    // making X with R1 and then B making X unaided leaves X with an empty list. In
                    // the reverse order, R1 is never added.
                    child.wayOfCreation = CreationInfo.NEWLY_CREATED;
                    child.prerequisitments.Clear();
                }
                else if (child.wayOfCreation != CreationInfo.NEWLY_CREATED)
                {
                    child.wayOfCreation = CreationInfo.UPGRADED;
                    if (!child.prerequisitments.Contains(e.research))
                        child.prerequisitments.Add(e.research);
                }
            }
            // With no player every node is returned. Otherwise only the reached types are
            // returned, in the order they were reached.
            if (p == null)
                return nodes;
            BijectiveDictionary<Type, UnitTreeNode> result = new BijectiveDictionary<Type, UnitTreeNode>();
            foreach (Type t in reached)
                result.Add(t, getNode(nodes, t));
            return result;
        }

        /// <summary>
        /// Roots first (what nothing creates), then whatever only cycles reach.
        /// </summary>
        public static string visualizeTechTree(List<UnitTreeNode> nodes)
        {
            // created holds every node that another node lists as a child. Self-links do not
            // count, so a node that lists itself can still be a root.
            HashSet<UnitTreeNode> created = new HashSet<UnitTreeNode>();
            foreach (UnitTreeNode n in nodes)
                foreach (UnitTreeNode c in n.childNodes)
                    if (c != n)
                        created.Add(c);
            StringBuilder sb = new StringBuilder();
            HashSet<UnitTreeNode> shown = new HashSet<UnitTreeNode>();
            // The second pass prints nodes reached only through cycles, starting from the first
            // unprinted one in list order.
            foreach (UnitTreeNode n in nodes)
                if (!created.Contains(n))
                    appendNode(sb, n, 0, shown);
            foreach (UnitTreeNode n in nodes)
                if (!shown.Contains(n))
                    appendNode(sb, n, 0, shown);
            return sb.ToString();
        }

        private static void appendNode(StringBuilder sb, UnitTreeNode n, int depth, HashSet<UnitTreeNode> shown)
        {
            // Each depth level adds one "|  " before the node's text.
            for (int i = 0; i < depth; i++)
                sb.Append("|  ");
            sb.AppendLine(n.ToString());
            // A node seen before is printed again, but its children are not, which ends recursion
            // in cycles. A shared child appears under each of its parents but is expanded only the
            // first time.
            if (!shown.Add(n))
                return;
            foreach (UnitTreeNode c in n.childNodes)
                appendNode(sb, c, depth + 1, shown);
        }

        /// <summary>
        /// A building the parent places and builds takes its training time divided by the
        /// builder's work rate; anything else its training time.
        /// </summary>
        private static bool isBuilding(ITrainable parent, ITrainable child)
        {
            UnitBase b = parent as UnitBase;
            UnitBase c = child as UnitBase;
            return b != null && c != null && !c.isInternalBuilt() && b.canBuild() && b.getWorkRate() > Fixed.ZERO;
        }

        private static Fixed getDuration(ITrainable parent, ITrainable child)
        {
            // For example, a building with training time 30 placed by a builder with work rate 2
            // takes 15.
            if (isBuilding(parent, child))
                return child.getTrainingTime() / ((UnitBase)parent).getWorkRate();
            return child.getTrainingTime();
        }

        /// <summary>
        /// The child's arrival along an edge is the later of the parent's and the research's times
        /// plus the making duration. The result is false for removal edges, or when the parent or
        /// research has no time yet. For example, parent at 10, research at 25 and duration 5 give
        /// 30.
        /// </summary>
        private static bool tryArrival(Edge e, Dictionary<Type, Fixed> time, out Fixed t)
        {
            Fixed rt = Fixed.ZERO;
            t = Fixed.ZERO;
            if (e.removed || !time.TryGetValue(e.parent, out t) || (e.research != null && !time.TryGetValue(e.research.GetType(), out rt)))
                return false;
            // templates is read directly, so getTemplates must already have run; makePlan ensures
            // this through loadUnitTreeNodes.
            t = (rt > t ? rt : t) + getDuration(templates[e.parent], templates[e.child]);
            return true;
        }

        /// <summary>
        /// Projectiles and sites still under construction do not count as units the player has.
        /// </summary>
        private static bool isFinished(UnitBase u)
        {
            return !u.projectile && !u.underConstruction();
        }

        /// <summary>
        /// The fastest way to count units of the goal: earliest times from what the player has
        /// (the trainers working one after the other), null if the goal cannot be reached.
        /// </summary>
        private static Plan makePlan(PlayerBase p, Type goal, int count)
        {
            List<Type> reached = new List<Type>();
            List<Edge> edges = collectEdges(p, loadUnitTreeNodes(p), reached);
            Dictionary<Type, Fixed> time = new Dictionary<Type, Fixed>();
            Dictionary<Type, Edge> way = new Dictionary<Type, Edge>();
            // Types the player has finished start at time zero, and have counts the finished goal
            // units.
            int have = 0;
            foreach (UnitBase u in p.getUnits())
                if (isFinished(u))
                {
                    time[u.GetType()] = Fixed.ZERO;
                    if (u.GetType() == goal)
                        have++;
                }
            // Every edge is rescanned until a full pass improves no time. Only a strictly earlier
            // time replaces an old one, and way keeps the edge that gave each type its best time.
            bool changed = true;
            while (changed)
            {
                changed = false;
                foreach (Edge e in edges)
                {
                    Fixed t, old;
                    if (tryArrival(e, time, out t) && (!time.TryGetValue(e.child, out old) || t < old))
                    {
                        time[e.child] = t;
                        way[e.child] = e;
                        changed = true;
                    }
                }
            }
            Plan plan = new Plan();
            // The player already has enough goal units, so the plan is empty; planText and control
            // read that as nothing to do.
            if (count <= have)
                return plan;
            Edge last = null;
            Fixed lastTime = Fixed.ZERO;
            // The final edge is chosen here rather than taken from way, because a goal the player
            // already owns has time zero and no way entry.
            foreach (Edge e in edges)
            {
                Fixed t;
                if (e.child == goal && tryArrival(e, time, out t) && (last == null || t < lastTime))
                {
                    last = e;
                    lastTime = t;
                }
            }
            if (last == null)
                return null;
            // added starts with the goal so the walk back never adds a step for the goal itself.
            // It also makes sure a prerequisite shared by several chains gets only one step.
            HashSet<Type> added = new HashSet<Type> { goal };
            // The parent's chain comes first, then the research's, then the goal, so the steps are
            // in dependency order.
            addSteps(plan, way, added, last.parent);
            if (last.research != null)
                addSteps(plan, way, added, last.research.GetType());
            plan.steps.Add(makeStep(last, count - have));
            // The one trainer makes the remaining units one after another. For example, if the
            // first is ready at 40 with a duration of 10 and 3 are still needed, the plan ends at
            // 40 + 10 × 2 = 60.
            plan.time = lastTime + getDuration(templates[last.parent], templates[goal]) * (count - have - 1);
            // The cost is added item by item, count times for each step.
            foreach (Step s in plan.steps)
                for (int i = 0; i < s.count; i++)
                    Warehouse.transferFromWorld(plan.cost, s.item.getCost());
            return plan;
        }

        private static void addSteps(Plan plan, Dictionary<Type, Edge> way, HashSet<Type> added, Type t)
        {
            Edge e;
            // Types with no way entry are either owned already or the goal, and added stops
            // revisits.
            if (!way.TryGetValue(t, out e) || !added.Add(t))
                return;
            addSteps(plan, way, added, e.parent);
            if (e.research != null)
                addSteps(plan, way, added, e.research.GetType());
            // Every prerequisite step makes exactly one item.
            plan.steps.Add(makeStep(e, 1));
        }

        private static Step makeStep(Edge e, int count)
        {
            ITrainable parent = templates[e.parent];
            ITrainable item = templates[e.child];
            Step s = new Step();
            s.item = item;
            s.at = e.parent;
            s.count = count;
            s.time = getDuration(parent, item);
            s.building = isBuilding(parent, item);
            return s;
        }

        private static string getTypeName(Type t)
        {
            ITrainable template;
            // When no template exists, the full type name is used.
            return getTemplates().TryGetValue(t, out template) ? template.getName() : t.FullName;
        }

        private static string getStepText(Step s)
        {
            string at = getTypeName(s.at);
            if (s.building)
                return String.Format("Építés: {0}, építi: {1} ({2} s)", s.item.getName(), at, s.time);
            if (s.item is Research)
                return String.Format("Kutatás: {0}, itt: {1} ({2} s)", s.item.getName(), at, s.time);
            // Only training lines multiply the time by the count; building and research steps are
            // made once.
            return String.Format("Kiképzés: {0} db {1}, itt: {2} ({3} s)", s.count, s.item.getName(), at, s.time * s.count);
        }

        public static string planText(PlayerBase p, Type unitType, int count)
        {
            Plan plan = makePlan(p, unitType, count);
            string name = getTypeName(unitType);
            if (plan == null)
                return String.Format("A(z) {0} játékos nem tud {1} egységet létrehozni abból, ami neki van.", p.getName(), name);
            if (plan.steps.Count == 0)
                return String.Format("A(z) {0} játékosnak már van legalább {1} db {2} egysége.", p.getName(), count, name);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format("Terv: {0} db {1} a(z) {2} játékosnak:", count, name, p.getName()));
            for (int i = 0; i < plan.steps.Count; i++)
                sb.AppendLine(String.Format("{0}. {1}", i + 1, getStepText(plan.steps[i])));
            sb.AppendLine(String.Format("Összesen: {0} [ásvány,vas], {1} s", plan.cost, plan.time));
            // The warning compares the current resources with the whole plan's cost, not with the
            // next step's cost.
            if (!p.getResources().hasEnoughResources(plan.cost.amounts))
                sb.AppendLine(String.Format("A nyersanyag ({0}) most nem elég, gyűjteni kell.", p.getResources()));
            return sb.ToString();
        }

        public static string aiStatusText(PlayerBase p)
        {
            if (!p.getComputerControlled())
                return String.Format("A(z) {0} játékost nem a gép irányítja.", p.getName());
            // aiState stays null until the player's first AI turn.
            AIState s = p.aiState as AIState;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format("{0} (gépi játékos)", p.getName()));
            sb.AppendLine("Cél: " + (s == null || s.goal == null ? "még nincs" : getTypeName(s.goal)));
            sb.AppendLine("Fázis: " + (s == null ? "még nem lépett" : s.phase));
            sb.AppendLine(String.Format("Nyersanyagok: {0} [ásvány,vas]", p.getResources()));
            // Units are counted by display name, so types that share a name are added together.
            Dictionary<string, int> counts = new Dictionary<string, int>();
            foreach (UnitBase u in p.getUnits())
                if (!u.projectile)
                {
                    int n;
                    counts.TryGetValue(u.getName(), out n);
                    counts[u.getName()] = n + 1;
                }
            foreach (KeyValuePair<string, int> kv in counts)
                sb.AppendLine(String.Format("  {0}: {1} db", kv.Key, kv.Value));
            return sb.ToString();
        }

        private static bool isArmed(UnitBase u)
        {
            // Armed here means it attacks, isInternalBuilt is true and it is not self-destructive.
            return u.attacks() && u.isInternalBuilt() && !u.isSelfDestructive();
        }

        private static bool isHarvester(ITrainable t)
        {
            UnitBase u = t as UnitBase;
            return u != null && u.canHarvest() && u.isInternalBuilt();
        }

        private static void command(RTSEngine engine, PlayerBase p, UnitBase u, UnitBase.Action a, VectorFixed at, int targetId)
        {
            CommandStruct c = new CommandStruct();
            c.actionType = a;
            c.angle = Fixed.ZERO;
            // A null unit selects nothing, as when a building is placed.
            c.selectedUnitIds = u == null ? null : new int[] { u.getId() };
            c.target = at;
            // Depending on the action, this carries a target unit's id, a trainables-list index
            // for TRAINUNIT, or a prototype id for PLACE_BUILDING.
            c.targetUnitId = targetId;
            c.relatedPlayerId = p.getId();
            engine.executeCommand(c);
        }

        private static int indexOfType(IList<ITrainable> list, Type t)
        {
            // A null list gives -1.
            for (int i = 0; list != null && i < list.Count; i++)
                if (list[i].GetType() == t)
                    return i;
            return -1;
        }

        private static bool isIdleTrainer(UnitBase u)
        {
            // Idle means finished, training nothing and with an empty queue, so a new order starts
            // at once.
            return isFinished(u) && u.getTrainableBeingTrained() == null && u.getTrainingQueue().Count == 0;
        }

        private static int countTraining(List<UnitBase> units, Predicate<ITrainable> test)
        {
            // Counts the items in training and the queued items, over all the given units, that
            // pass the test.
            int n = 0;
            foreach (UnitBase u in units)
            {
                if (u.getTrainableBeingTrained() != null && test(u.getTrainableBeingTrained()))
                    n++;
                foreach (ITrainable t in u.getTrainingQueue())
                    if (test(t))
                        n++;
            }
            return n;
        }

        /// <summary>
        /// One tick of a computer player: every AI_PERIOD ticks it harvests, builds, follows its
        /// plan towards the armed unit it reaches fastest, trains gatherers and attacks.
        /// </summary>
        internal static void control(PlayerBase p, RTSEngine engine)
        {
            // A player with no units does nothing.
            if ((engine.worldTimer + p.getId()) % AI_PERIOD != 0 || p.getUnits().Count == 0)
                return;
            AIState s = p.aiState as AIState;
            // The goal is picked on the first turn and never changed. It is the armed type in the
            // player's reachable tree whose single-unit plan finishes earliest; on a tie, the
            // first in tree order is kept.
            if (s == null)
            {
                s = new AIState();
                p.aiState = s;
                Fixed best = Fixed.ZERO;
                foreach (Type t in generateUnitTree(p).Keys)
                {
                    // generateUnitTree fills templates through loadUnitTreeNodes, so it is set
                    // here.
                    UnitBase u = templates[t] as UnitBase;
                    Plan plan = u != null && isArmed(u) ? makePlan(p, t, 1) : null;
                    if (plan != null && (s.goal == null || plan.time < best))
                    {
                        s.goal = t;
                        best = plan.time;
                    }
                }
            }
            // A copy: placing a building adds to the player's list.
            List<UnitBase> units = new List<UnitBase>(p.getUnits());
            // Home is the first unit whose depositPlace is true, or else the first unit; buildings
            // for plan steps are placed around it.
            UnitBase home = units.Find(delegate(UnitBase u) { return u.depositPlace(); });
            if (home == null)
                home = units[0];
            List<UnitBase> gatherers = units.FindAll(delegate(UnitBase u) { return isFinished(u) && u.canHarvest(); });
            List<UnitBase> army = units.FindAll(delegate(UnitBase u) { return isFinished(u) && isArmed(u); });

            foreach (UnitBase site in units)
            {
                if (!site.underConstruction())
                    continue;
                // Gatherers already building the site count towards BUILDER_COUNT. Any gatherer
                // not on a Build action, wherever it is, can be sent.
                int builders = gatherers.FindAll(delegate(UnitBase g) { return g.getAction() == UnitBase.Action.Build && g.getTargetUnit() == site; }).Count;
                foreach (UnitBase g in gatherers)
                    if (builders < BUILDER_COUNT && g.getAction() != UnitBase.Action.Build)
                    {
                        command(engine, p, g, UnitBase.Action.Build, site.getPosition(), site.getId());
                        builders++;
                    }
            }
            foreach (UnitBase g in gatherers)
                if (g.getAction() == UnitBase.Action.NONE)
                {
                    // Gatherers with no action go to the nearest harvestable unit whose content is
                    // not empty.
                    UnitBase meteor = engine.findNearest(g, delegate(UnitBase u) { return u.isHarvestable() && !u.getContent().empty(); });
                    if (meteor != null)
                        command(engine, p, g, UnitBase.Action.Load, meteor.getPosition(), meteor.getId());
                }

            if (!units.Exists(delegate(UnitBase u) { return u.isDepositPlace(); }) && gatherers.Count > 0)
            {
                // Without a place to unload nothing is gathered: that comes first.
                ITrainable deposit = new List<ITrainable>(gatherers[0].getCurrentTrains()).Find(delegate(ITrainable t) { return t is UnitBase && ((UnitBase)t).isDepositPlace(); });
                // The deposit place is looked up only in the first gatherer's trainables; if none
                // is there, this turn places nothing.
                if (deposit != null)
                {
                    Step step = new Step();
                    step.item = deposit;
                    step.at = gatherers[0].GetType();
                    step.count = 1;
                    step.building = true;
                    // The first gatherer stands in as home, so the deposit place is set down
                    // around it.
                    doStep(p, engine, s, step, units, gatherers[0]);
                }
            }
            else if (s.goal != null)
            {
                // Plans one more goal unit than the army has, and tries only the first step. Later
                // turns plan again from the new state, so each turn moves at most one step
                // forward.
                Plan plan = makePlan(p, s.goal, army.FindAll(delegate(UnitBase u) { return u.GetType() == s.goal; }).Count + 1);
                if (plan != null && plan.steps.Count > 0)
                    doStep(p, engine, s, plan.steps[0], units, home);
            }

            // Below GATHERER_COUNT, counting harvesters in training, the first idle unit able to
            // train a harvester trains one; the break limits this to one per turn.
            if (gatherers.Count + countTraining(units, isHarvester) < GATHERER_COUNT)
                foreach (UnitBase u in units)
                {
                    // The index is the harvester's place in that unit's current trainables list.
                    int index = isIdleTrainer(u) && u.getCurrentTrains() != null ? new List<ITrainable>(u.getCurrentTrains()).FindIndex(isHarvester) : -1;
                    if (index >= 0)
                    {
                        command(engine, p, u, UnitBase.Action.TRAINUNIT, u.getPosition(), index);
                        break;
                    }
                }

            // Once ATTACK_SIZE armed units exist, they attack the enemy nearest the first one.
            // Only units with no action get the order, so busy units keep what they are doing.
            if (army.Count >= ATTACK_SIZE)
            {
                // Projectiles are never chosen as targets.
                UnitBase enemy = engine.findNearest(army[0], delegate(UnitBase u) { return !u.projectile && p.isEnemyOf(u.getOwner()); });
                if (enemy != null)
                {
                    s.phase = "Támadás: " + enemy.getName();
                    foreach (UnitBase a in army)
                        if (a.getAction() == UnitBase.Action.NONE)
                            command(engine, p, a, UnitBase.Action.Attack, enemy.getPosition(), enemy.getId());
                }
            }
        }

        private static void doStep(PlayerBase p, RTSEngine engine, AIState s, Step step, List<UnitBase> units, UnitBase home)
        {
            Type t = step.item.GetType();
            // The phase text is set even when this turn issues no command.
            s.phase = getStepText(step);
            if (step.building)
            {
                // A site of it already stands: the gatherers build it.
                if (units.Exists(delegate(UnitBase u) { return u.GetType() == t; }) || !p.getResources().hasEnoughResources(step.item.getCost()))
                    return;
                // No unit is selected for the placement; the building's prototype id goes in the
                // target id.
                UnitBase b = (UnitBase)step.item;
                // The angle is Fixed.PI2 times the unit count over 7, and the distance is home's
                // size plus twice the building's size. For example, with 3 units the site goes at
                // 3/7 of PI2 around home.
                Fixed angle = Fixed.PI2 * units.Count / 7;
                Fixed distance = home.getSize() + b.getSize() * 2;
                VectorFixed at = home.getPosition() + new VectorFixed(Fixed.cos(angle), Fixed.sin(angle), Fixed.ZERO) * distance;
                command(engine, p, null, UnitBase.Action.PLACE_BUILDING, at, b.getPrototypeId());
                return;
            }
            // A research already in training or queued anywhere is not ordered a second time.
            if (step.item is Research && countTraining(units, delegate(ITrainable x) { return x.GetType() == t; }) > 0)
                return;
            foreach (UnitBase u in units)
            {
                // Only idle units of the step's trainer type are used. The index is the item's
                // place in that unit's own current trainables list.
                int index = u.GetType() == step.at && isIdleTrainer(u) ? indexOfType(u.getCurrentTrains(), t) : -1;
                if (index >= 0)
                {
                    command(engine, p, u, UnitBase.Action.TRAINUNIT, u.getPosition(), index);
                    return;
                }
            }
        }
    }
}
