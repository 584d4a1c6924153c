/*
 * Defines a stationary, unarmed structure type whose game parameters are all constant overrides.
 * Acceleration, turn speed, damage, range and projectile speed are zero, and the lifetime is -1.
 * Besides isAutoAttackable, isDepositPlace is its only true flag. A static constructor adds one
 * template instance to prototypes under key 1001. The texture and sound are created on the first
 * request and shared by all instances through static fields, so the first getTexture call needs a
 * current GL context.
 */
using System.Collections.Generic;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.OAL;
using Sytavia.OGL;
using SpaceTactics35.Properties;

namespace SpaceTactics35
{
    /// <summary>
    /// A building where gatherers unload what they harvested. It is placed from a gatherer's list
    /// and built up by gatherers.
    /// </summary>
    class U2DepositPlace : Unit
    {
        /// <summary>
        /// Shared by all instances and null until getTexture first runs.
        /// </summary>
        static Texture texture = null;
        static OpenALAdvBuffer oalbuf = null;
        /// <summary>
        /// Costs 150 in slot 0 and 50 in slot 1. getCost hands out this same array to every caller,
        /// so writing into it would change the cost for every deposit place.
        /// </summary>
        static Fixed[] cst = { 150, 50 };

        public U2DepositPlace(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites)
            : base(pos, a, fb, o, sprites)
        {
        }

        /// <summary>
        /// Same as the constructor above, but passes an explicit id to the base.
        /// </summary>
        public U2DepositPlace(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites, int id)
            : base(pos, a, fb, o, sprites, id)
        {
        }

        /// <summary>
        /// Registers the placeable template under 1001 when the type is first touched.
        /// </summary>
        static U2DepositPlace()
        {
            // The template has no position, owner or sprite list. The static constructor runs once
            // per type, so the key is added a single time.
            prototypes.Add(1001, new U2DepositPlace(new VectorFixed(), 0, false, null, null));
        }

        /// <summary>
        /// Answers true even though canAttack is false.
        /// </summary>
        public override bool isAutoAttackable()
        {
            return true;
        }

        public override Fixed getProjectileSpeed()
        {
            return 0;
        }

        public override Fixed getLineOfSight()
        {
            return 1000;
        }

        public override Fixed getDamage()
        {
            return 0;
        }

        public override Fixed getSize()
        {
            return 80;
        }

        /// <summary>
        /// 1500 hit points, with 10 armour against each of the four damage types.
        /// </summary>
        public override Fixed getMaxHitPoints()
        {
            return 1500;
        }

        public override Fixed getAcceleration()
        {
            return 0;
        }

        public override UnitBase getWeapon()
        {
            return null;
        }

        public override Fixed getCooldownTime()
        {
            return 1;
        }

        public override bool isDepositPlace()
        {
            return true;
        }

        public override bool isInternalBuilt()
        {
            return false;
        }

        public override bool isSelfDestructive()
        {
            return false;
        }

        public override bool canHarvest()
        {
            return false;
        }

        public override bool canBuild()
        {
            return false;
        }

        public override bool canAttack()
        {
            return false;
        }

        public override Fixed getFusionArmor()
        {
            return 10;
        }

        public override Fixed getOpticalArmor()
        {
            return 10;
        }

        public override Fixed getElectricArmor()
        {
            return 10;
        }

        public override Fixed getNormalArmor()
        {
            return 10;
        }

        /// <summary>
        /// Starts with an empty warehouse, unlike the meteors.
        /// </summary>
        public override Warehouse getStartingContent()
        {
            return new Warehouse();
        }

        public override Fixed[] getCost()
        {
            return cst;
        }

        public override bool isHarvestable()
        {
            return false;
        }

        public override Fixed getTurnSpeed()
        {
            return 0;
        }

        public override string getName()
        {
            return "Lerakóhely";
        }

        public override object getSound()
        {
            // The OpenAL buffer is built on first use and then reused by every deposit place.
            if (oalbuf == null) oalbuf = new OpenALAdvBuffer(Resources.snd_u2dplace);
            return oalbuf;
        }

        protected override List<ITrainable> getTrains()
        {
            return null;
        }

        public override Fixed getWorkRate()
        {
            return 1;
        }

        public override Fixed getCapacity()
        {
            return 0;
        }

        public override Fixed getRange()
        {
            return 0;
        }

        public override object getTexture()
        {
            // The Texture constructor makes GL calls, so the first call must happen on a thread
            // with a current context.
            if (texture == null) texture = new Texture(Resources.tex_u2dplace);
            return texture;
        }

        /// <summary>
        /// Training time 200, which goes with the 150/50 cost.
        /// </summary>
        public override Fixed getTrainingTime()
        {
            return 200;
        }

        public override UnitBase.DamageType getDamageType()
        {
            return DamageType.NORMAL;
        }

        public override bool doesAimNeeded()
        {
            return false;
        }

        /// <summary>
        /// Lifetime -1, whereas the fusion missile has 2.
        /// </summary>
        public override Fixed getLifetime()
        {
            return -1;
        }
    }
}
