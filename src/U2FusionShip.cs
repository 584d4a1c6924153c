/*
 * Sets the full fixed stat sheet of an attacking ship that cannot build or harvest, through
 * constant overrides. Cost, starting content, weapon template and texture sit in static fields, so
 * all instances, and any caller that gets them, share one object each. U2ElectricShip and
 * U2OpticalShip derive from it and replace only texture, weapon, cost, name, sound and armor
 * values.
 */
using System.Collections.Generic;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.CSpaceEngine;
using Sytavia.OGL;
using SpaceTactics35.Properties;
using Sytavia.OAL;

namespace SpaceTactics35
{
    class U2FusionShip: Unit
    {
        public U2FusionShip(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s)
            : base(v,a,fb,o,s)
        { 
        }

        public U2FusionShip(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s, int id)
            : base(v, a, fb, o, s, id)
        {
        }

        /// <summary>
        /// Two resource amounts, 0 and 300; the optical ship uses 300 and 0 and the electric ship
        /// 150 and 150.
        /// </summary>
        static Fixed[] cst = { Fixed.ZERO, 300 };
        /// <summary>
        /// One Warehouse shared by every fusion ship as its starting content.
        /// </summary>
        static Warehouse cntnt = new Warehouse();
        static Texture texture = null;
        /// <summary>
        /// Weapon template made with a zero position and angle, no owner and no sprite list;
        /// returned as is to every ship of this class.
        /// </summary>
        static UnitBase wpn = new U2FusionMissile(new VectorFixed(), Fixed.ZERO, false, null, null);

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
            return 150;
        }

        public override Fixed getCapacity()
        {
            return Fixed.ZERO;
        }

        public override Fixed getCooldownTime()
        {
            // Half a time unit between shots, converted from double to Fixed.
            return 0.5;
        }

        public override Fixed[] getCost()
        {
            return cst;
        }

        public override Fixed getDamage()
        {
            return Fixed.ZERO;
        }

        public override DamageType getDamageType()
        {
            return DamageType.NORMAL;
        }

        /// <summary>
        /// Armor against electric damage; next to fusion 20, optical 60 and normal 30 it is this
        /// ship's lowest armor value.
        /// </summary>
        public override Fixed getElectricArmor()
        {
            return -20;
        }

        public override Fixed getFusionArmor()
        {
            return 20;
        }

        public override Fixed getLifetime()
        {
            return -1;
        }

        public override Fixed getLineOfSight()
        {
            return 1000;
        }

        public override Fixed getMaxHitPoints()
        {
            return 400;
        }

        public override string getName()
        {
            return "Fúziós hajó";
        }

        public override Fixed getNormalArmor()
        {
            return 30;
        }

        public override Fixed getOpticalArmor()
        {
            return 60;
        }

        public override Fixed getProjectileSpeed()
        {
            return 1000;
        }

        public override Fixed getRange()
        {
            return 600;
        }

        public override Fixed getSize()
        {
            return 60;
        }

        public override object getSound()
        {
            return null;
        }

        public override Warehouse getStartingContent()
        {
            return cntnt;
        }

        public override object getTexture()
        {
            // Loaded from resources on the first call and reused afterwards; subclasses keep their
            // own texture fields.
            if (texture == null) texture = new Texture(Resources.tex_u2fusionship);
            return texture;
        }

        public override Fixed getTrainingTime()
        {
            return 20;
        }
       
        protected override List<ITrainable> getTrains()
        {
            // Null rather than an empty list: this ship trains nothing.
            return null;
        }

        public override Fixed getTurnSpeed()
        {
            return 2;
        }

        public override UnitBase getWeapon()
        {
            return wpn;
        }

        public override Fixed getWorkRate()
        {
            return 1;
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
            return true;
        }

        public override bool isSelfDestructive()
        {
            return false;
        }

    }
}
