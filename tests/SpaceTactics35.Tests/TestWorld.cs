/*
 * Builds small game worlds for the tests: an engine, players added to it, and units of the game's
 * types placed at integer points and registered with their owner. Tests select and right-click
 * through order, then advance the simulation with run, one engine.control call per tick. The
 * static Warehouse.resourceTypeCount is set by every constructor, and the assembly attribute makes
 * the tests run one at a time.
 */
using System;
using System.Collections.Generic;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.MathStuff;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpaceTactics35.Tests
{
    /// <summary>
    /// An engine with players and the game's units placed at points, as the tests build it.
    /// </summary>
    class TestWorld
    {
        public RTSEngine engine = new RTSEngine(null, null, 3000);
        public List<Sprite> sprites = new List<Sprite>();

        /// <summary>
        /// The selection becomes exactly what the box contains, whatever was selected before.
        /// </summary>
        public static readonly PlayerBase.SelectFunc replace = delegate(bool src, bool dst) { return src; };

        public TestWorld()
        {
            // Set to 2 because the tests read resources by index 1.
            Warehouse.resourceTypeCount = 2;
            engine.userUnitData = sprites;
        }

        public Player addPlayer(string name, int team, bool human)
        {
            Player p = new Player(name, new Vector3D(0, 0, 1), human, false, false, team);
            engine.players.Add(p);
            return p;
        }

        public T add<T>(Player p, int x, int y) where T : UnitBase
        {
            // Every unit type placed here needs a constructor taking a position, an angle, a bool,
            // the owner and the sprite list.
            T u = (T)Activator.CreateInstance(typeof(T), new VectorFixed(x, y, 0), Fixed.ZERO, false, p, sprites);
            p.addUnit(u);
            return u;
        }

        public void run(int ticks)
        {
            for (int i = 0; i < ticks; i++)
                engine.control();
        }

        /// <summary>
        /// Selects the human player's units around the point and right-clicks the target.
        /// </summary>
        public void order(int x, int y, int targetX, int targetY)
        {
            // A 10 by 10 box around the point selects the units standing there; the target is then
            // right-clicked.
            engine.selectUnits(new Vector3D(x - 5, y - 5, 0), new Vector3D(x + 5, y + 5, 0), replace);
            engine.issueCommand(new Vector3D(targetX, targetY, 0));
        }

        public static double distance(UnitBase u, double x, double y)
        {
            Vector3D p = u.getPosition();
            // Distance in the x-y plane only; z is ignored.
            return Math.Sqrt((p.x - x) * (p.x - x) + (p.y - y) * (p.y - y));
        }
    }
}
