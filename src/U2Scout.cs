/*
 * Defines the scout unit type by overriding the base unit's stat getters with fixed values. It
 * returns no weapon, reports that it cannot attack, harvest or build, and has the largest single
 * value here as its line of sight (2000). Its sound and texture are loaded from embedded resources
 * on first request and then cached in static fields, so every scout instance shares one buffer and
 * one texture.
 */
using System;
using System.Collections.Generic;
using Sytavia.CSpaceEngine;
using FixedArithmetic = Sytavia.CSpaceEngine.FixedArithmetic;

namespace SpaceTactics35
{
    class U2Scout: Unit
    {
        /// <summary>
        /// Both constructors only forward to the base; the second also passes an explicit id.
        /// </summary>
        public U2Scout(FixedArithmetic.VectorFixed p, FixedArithmetic.Fixed a, bool fb, Player o, List<Sprite> s) : base(p, a, fb, o, s) { }
        public U2Scout(FixedArithmetic.VectorFixed p, FixedArithmetic.Fixed a, bool fb, Player o, List<Sprite> s, int id) : base(p, a, fb, o, s, id) { }

        /// <summary>
        /// Zero damage agrees with getWeapon returning null and canAttack returning false.
        /// </summary>
        public override FixedArithmetic.Fixed getDamage()
        {
            return 0;
        }

        public override FixedArithmetic.Fixed getSize()
        {
            return FixedArithmetic.Fixed.FromDouble(30.0);
        }

        public override FixedArithmetic.Fixed getMaxHitPoints()
        {
            return 40;
        }

        public override FixedArithmetic.Fixed getAcceleration()
        {
            return 35;
        }


        public override UnitBase getWeapon()
        {
            return null;
        }

        public override FixedArithmetic.Fixed getCooldownTime()
        {
            return 1;
        }

		public override bool isDepositPlace()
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

        public override FixedArithmetic.Fixed getFusionArmor()
        {
            return 10;
        }

        public override FixedArithmetic.Fixed getOpticalArmor()
        {
            return 40;
        }

        /// <summary>
        /// Electric armor is the only negative value among the four armor getters.
        /// </summary>
        public override FixedArithmetic.Fixed getElectricArmor()
        {
            return -10;
        }

        public override FixedArithmetic.Fixed getNormalArmor()
        {
            return 0;
        }

        public override Warehouse getStartingContent()
        {
            return new Warehouse();
        }

        /// <summary>
        /// getCost hands out this same array on every call, so any change a caller makes to its
        /// elements is seen by every scout.
        /// </summary>
        static FixedArithmetic.Fixed[] cst = new FixedArithmetic.Fixed[] { FixedArithmetic.Fixed.FromLong(0), FixedArithmetic.Fixed.FromLong(20) };
        
        public override FixedArithmetic.Fixed[] getCost()
        {
            return cst;
        }

        public override bool isHarvestable()
        {
            return false;
        }

        public override FixedArithmetic.Fixed getTurnSpeed()
        {
            return 0.5;
        }

        public override string getName()
        {
            return  "Felderítő";
        }

        static Sytavia.OAL.OpenALAdvBuffer oalbuf=null;
        /// <summary>
        /// The first call builds the buffer from the embedded sound resource and stores it in the
        /// static field. Later calls return that stored object, so the resource is decoded once for
        /// all instances.
        /// </summary>
        public override Object getSound()
        {
            if (oalbuf == null)
                oalbuf = new Sytavia.OAL.OpenALAdvBuffer(SpaceTactics35.Properties.Resources.snd_u2scout);
            return oalbuf;
        }

        protected override List<ITrainable> getTrains()
        {
            return null;
        }

        public override FixedArithmetic.Fixed getWorkRate()
        {
            return 1;
        }

        public override FixedArithmetic.Fixed getCapacity()
        {
            return 0;
        }

        /// <summary>
        /// Range, damage type, aiming and projectile speed still return values even though
        /// canAttack reports false, so code that reads them directly gets these numbers.
        /// </summary>
        public override FixedArithmetic.Fixed getRange()
        {
            return FixedArithmetic.Fixed.FromLong(10);
        }

        public override DamageType getDamageType()
        {
            return DamageType.FUSION;
        }

        public override bool doesAimNeeded()
        {
            return true;
        }

        public override FixedArithmetic.Fixed getLifetime()
        {
            return FixedArithmetic.Fixed.FromLong(-1);
        }

        public override FixedArithmetic.Fixed getProjectileSpeed()
        {
            return 0;
        }

        public override bool isAutoAttackable()
        {
            return true;
        }

        public override FixedArithmetic.Fixed getLineOfSight()
        {
            return FixedArithmetic.Fixed.FromLong(2000);
        }

        static Sytavia.OGL.Texture tex=null;
        /// <summary>
        /// Uses the same lazy static caching as getSound: the texture is created on the first call
        /// and then reused by all scouts.
        /// </summary>
        public override Object getTexture()
        {
         
            if (tex == null)
             
                tex = new Sytavia.OGL.Texture(SpaceTactics35.Properties.Resources.tex_u2scout);
            return tex;
        }

        public override Sytavia.CSpaceEngine.FixedArithmetic.Fixed getTrainingTime()
        {
            return FixedArithmetic.Fixed.FromLong(10);
        }
    }
}
