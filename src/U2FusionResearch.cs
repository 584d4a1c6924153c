/*
 * Describes a research item costing 0 and 2500 of two resources with training time 300, whose
 * upgrade table maps U2Hangar to an upgrade whose newStuff list holds a fusion-ship prototype.
 */
using System;
using System.Collections.Generic;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.CSpaceEngine;

namespace SpaceTactics35
{
    class U2FusionResearch:Research
    {
        static Fixed[] cst = { 0, 2500 };
        static Dictionary<Type, Upgrade> upgs = new Dictionary<Type, Upgrade>();

        /// <summary>
        /// Runs once before first use, so every instance and every clone returns the same
        /// dictionary and the same prototype ship.
        /// </summary>
        static U2FusionResearch()
        {
            U2FusionShip shipParam = new U2FusionShip(new VectorFixed(), Fixed.ZERO, false, null, null);
            Upgrade u = new Upgrade();
            u.newStuff = new List<ITrainable>();
            u.newStuff.Add(shipParam);
            upgs[typeof(U2Hangar)] = u;            
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }

        public override Fixed[] getCost()
        {
            return cst;
        }

        public override string getName()
        {
            return "Fúziós hajó kifejl.";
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
