/*
 * Defines a research item whose only effect is one Upgrade that adds 10 to damageBonus, keyed by
 * the U2SimpleMissile type; its cost, name and training time are fixed values.
 */
using System;
using System.Collections.Generic;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;

namespace SpaceTactics35
{
    class U2RocketUpgrade : Research
    {
        private static Upgrade ug = new Upgrade();
        private static Type affectedType;
        /// <summary>
        /// One table is shared by every instance and every clone, and getUpgrades returns this same
        /// object each time.
        /// </summary>
        private static Dictionary<Type, Upgrade> upgrades = new Dictionary<Type, Upgrade>();

        private static Fixed[] cost = new Fixed[]
        {
            0,
            300
        };

        public U2RocketUpgrade()
        {
        }

        /// <summary>
        /// Runs once before the class is first used, so getUpgrades never sees an empty table.
        /// </summary>
        static U2RocketUpgrade()
        {
            ug.damageBonus = 10;
            affectedType = typeof(U2SimpleMissile);
            upgrades[affectedType] = ug;
        }

        public override Fixed getTrainingTime()
        {
            return 10;
        }

        public override string getName()
        {
            return "Rakétafejlesztés";
        }

        public override Fixed[] getCost()
        {
            return cost;
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }

        public override Dictionary<Type, Upgrade> getUpgrades()
        {
            return upgrades;
        }
    }
}
