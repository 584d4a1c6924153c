/*
 * Defines a stationary defensive unit with acceleration 0 and no building or harvesting. It
 * attacks by aiming and can be attacked automatically, firing a homing missile weapon that all
 * instances share. Its static constructor creates that weapon and registers a prototype under key
 * 10021. Static fields hold the cost, starting content and lazily loaded texture, all shared
 * across instances. U2NormaDef derives from this class and overrides the weapon, armor and
 * cooldown.
 */
using System.Collections.Generic;

using Sytavia.OAL;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;

using Sytavia.OGL;


namespace SpaceTactics35
{
    class U2Plazmodef : Unit
    {

        /// <summary>
        /// getCost returns this array by reference, so all instances and callers share one array.
        /// </summary>
        static Fixed[] cst = new Fixed[]{400.0,400.0};

        /// <summary>
        /// getStartingContent hands this single Warehouse instance to every unit.
        /// </summary>
        static Warehouse ctnt = new Warehouse();

        static Texture texture = null;

        public U2Plazmodef(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites) : base(pos, a, fb, o, sprites) { }
        public U2Plazmodef(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites, int id) : base(pos, a, fb, o, sprites, id)
        {
        }
        static UnitBase wpn;

        /// <summary>
        /// The weapon is assigned before the prototype is constructed, so it is already set by the
        /// time the prototype exists.
        /// </summary>
        static U2Plazmodef()
        {
            wpn = new U2HomingMissile(VectorFixed.Null, 0, false, null,null);
            UnitBase.prototypes.Add(10021, new U2Plazmodef(VectorFixed.Null, 0, false, null,null));

        }

        public override bool canAttack()
        {
            return true;
        }

        public override bool canBuild()
        {
            return false;
        }

        public override bool canHarvest()
        {
            return false;
        }

        public override bool doesAimNeeded()
        {
            return true;
        }

        public override Fixed getAcceleration()
        {
            return 0;
        }

        public override Fixed getCapacity()
        {
            return 0;
        }

        /// <summary>
        /// U2NormaDef multiplies this value by its damage ratio, so changing it also changes that
        /// unit's cooldown.
        /// </summary>
        public override Fixed getCooldownTime()
        {
            return 0.25;
        }

        public override Fixed[] getCost()
        {
            return cst;
        }

        /// <summary>
        /// The unit's own damage is 0. U2NormaDef's cooldown reads damage from the weapon objects
        /// instead.
        /// </summary>
        public override Fixed getDamage()
        {
            return 0;
        }

        public override UnitBase.DamageType getDamageType()
        {
            return DamageType.OPTICAL;
        }

        /// <summary>
        /// Electric, fusion and optical armor are 100 while normal armor is 0, and U2NormaDef
        /// inverts this split.
        /// </summary>
        public override Fixed getElectricArmor()
        {
            return 100.0;
        }

        public override Fixed getFusionArmor()
        {
            return 100.0;
        }

        public override Fixed getLifetime()
        {
            return -1;
        }

        public override Fixed getLineOfSight()
        {
            return 1500.0;
        }

        public override Fixed getMaxHitPoints()
        {
            return 5000.0;
        }

        public override string getName()
        {
            return "Plazmodef";
        }

        public override Fixed getNormalArmor()
        {
            return 0;
        }

        public override Fixed getOpticalArmor()
        {
            return 100.0;
        }

        public override Fixed getProjectileSpeed()
        {
            return 1000.0;
        }

        /// <summary>
        /// The range of 1600 exceeds the line of sight of 1500 by 100.
        /// </summary>
        public override Fixed getRange()
        {
            return 1600.0;
        }

        public override Fixed getSize()
        {
            return 80.0;
        }

        public override object getSound()
        {
            return null;
        }

        public override Warehouse getStartingContent()
        {
            return ctnt;
        }

        public override object getTexture()
        {
            // The texture is loaded from the embedded resource on the first call and then cached
            // for all instances.
            if (texture == null) texture = new Texture(Properties.Resources.tex_u2plazmodef);
            return texture;
        }

        public override Fixed getTrainingTime()
        {
            return 100;
        }

        /// <summary>
        /// Returns null rather than an empty list, so callers receive no list of trainables.
        /// </summary>
        protected override List<ITrainable> getTrains()
        {
            return null;
        }

        public override Fixed getTurnSpeed()
        {
            return 4.0;
        }

        public override UnitBase getWeapon()
        {
            return wpn;
        }

        public override Fixed getWorkRate()
        {
            return 1.0;
        }

        public override bool isAutoAttackable()
        {
            return true;
        }

        public override bool isDepositPlace()
        {
            return false;
        }

        public override bool isHarvestable()
        {
            return false;
        }

        public override bool isInternalBuilt()
        {
            return false;
        }

        public override bool isSelfDestructive()
        {
            return false;
        }
    }
}
