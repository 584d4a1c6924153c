/*
 * Defines a research item costing 1250 of each of two resources and taking 300 training time. Its
 * upgrade table maps U2Hangar to an Upgrade that lists a U2ElectricShip as new trainable stuff.
 */
using System;
using System.Collections.Generic;

using Sytavia.OAL;

using Sytavia.OGL;

using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;


namespace SpaceTactics35
{
    class U2PlasmaResearch : Research
    {
        static Fixed[] cst = new Fixed[] { 1250, 1250 };

        /// <summary>
        /// The static constructor builds this once, and getUpgrades returns it by reference, so
        /// every instance and caller shares this table.
        /// </summary>
        static Dictionary<Type, Upgrade> upgs = new Dictionary<Type, Upgrade>();

        static U2PlasmaResearch()
        {
            Upgrade upg = new Upgrade();

            upg.newStuff = new List<ITrainable>();
            upg.newStuff.Add(new U2ElectricShip(VectorFixed.Null, 0, false, null,null));

            upgs[typeof(U2Hangar)] = upg;
        }

        /// <summary>
        /// Makes a shallow copy in which the clone shares field references. The cost array and
        /// upgrade table are static, so they are shared regardless.
        /// </summary>
        override public object Clone()
        {
            return this.MemberwiseClone();
        }

        public override Fixed[] getCost()
        {
            return cst;
        }

        public override string getName()
        {
            return "Elektromoshajó kifejl.";
        }

        public override Fixed getTrainingTime()
        {
            return 300;
        }

        public override Dictionary<Type, Upgrade> getUpgrades()
        {
            return upgs;
        }
    }
}
