/*
 * Defines the gatherer unit by overriding Unit's query methods with fixed values. It has no weapon
 * and cannot attack, but can harvest and build. Its training list holds four structures: a deposit
 * place, a colony center, a hangar and a skylab. The training list, cost array, texture and sound
 * buffer are static and shared by every gatherer, and the texture and sound are created on first
 * request. The training list is filled by a static field initializer, so it constructs a
 * U2ColonyCenter, which runs that class's static constructor if it has not run yet.
 */
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.OAL;
using Sytavia.OGL;
using System.Collections.Generic;
using System.Drawing;

namespace SpaceTactics35
{
    class U2Gatherer : Unit
    {
        
        /// <summary>
        /// Both stay null until getTexture or getSound first runs, and are shared by every gatherer
        /// afterwards.
        /// </summary>
        static Texture texture;
        static OpenALAdvBuffer oalBuffer;

        /// <summary>
        /// Both constructors only forward to Unit, the second also passing an explicit id.
        /// </summary>
        public U2Gatherer(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites) : base(pos, a, fb, o, sprites)
        {
        }

        public U2Gatherer(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites, int id) : base(pos, a, fb, o, sprites, id)
        {
        }

        public override bool isAutoAttackable()
        {
            return true;
        }

        /// <summary>
        /// Each entry is built with forBuild true and no owner or sprites, like the entries
        /// U2ColonyCenter builds for its own list, and getTrains returns this one list object to
        /// every gatherer.
        /// </summary>
        private static List<ITrainable> _trains = new List<ITrainable>() { new U2DepositPlace(new VectorFixed(), 0, true, null, null), new U2ColonyCenter(new VectorFixed(), 0, true, null, null), new U2Hangar(new VectorFixed(), 0, true, null, null), new U2Skylab(new VectorFixed(), 0, true, null, null)};
        /// <summary>
        /// getCost returns this array itself, so all gatherers share it, and its first entry is
        /// zero.
        /// </summary>
        private static Fixed[] _cost = new Fixed[] { 0, 50 };

        public override Fixed getProjectileSpeed()
        {
            return 0;
        }

        public override Fixed getLineOfSight()
        {
            return 500;
        }

        public override object Clone()
        {
            return base.Clone();
        }

        public override Fixed getSize()
        {
            return 30;
        }

        public override Fixed getMaxHitPoints()
        {
            return 50;
        }

        public override Fixed getAcceleration()
        {
            return 70;
        }

        /// <summary>
        /// Returning null matches canAttack returning false, while getRange, getDamage and
        /// getProjectileSpeed all return 0.
        /// </summary>
        public override UnitBase getWeapon()
        {
            return null;
        }

        public override Fixed getCooldownTime()
        {
            return 1;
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
            return true;
        }

        public override bool canBuild()
        {
            return true;
        }

        public override bool canAttack()
        {
            return false;
        }


        public override Fixed getFusionArmor()
        {
            return 0;
        }

        public override Fixed getOpticalArmor()
        {
            return 0;
        }

        public override Fixed getElectricArmor()
        {
            return 0;
        }

        public override Warehouse getStartingContent()
        {
            return new Warehouse();
        }

        public override bool isHarvestable()
        {
            return false;
        }

        override public object getTexture()
        {
            // The resource is used as it is, not copied into a new Bitmap as in U2ColonyCenter.
            // After the first call, every gatherer shares the texture.
            if (texture == null)
            {
                texture = new Texture(SpaceTactics35.Properties.Resources.tex_u2gatherer);
            }
            return texture;
        }

        public override Fixed getTrainingTime()
        {
            return 28.28;
        }

        public override Fixed getTurnSpeed()
        {
            return 1;
        }

        public override string getName()
        {
            return "Gyűjtőhajó";
        }

        public override object getSound()
        {
            // The buffer is loaded from the embedded resource on the first call from any gatherer
            // and reused after that.
            if (oalBuffer == null)
            {
                oalBuffer = new OpenALAdvBuffer(SpaceTactics35.Properties.Resources.snd_u2gatherer);
            }
            return oalBuffer;
        }

        public override Fixed getNormalArmor()
        {
            return 0;
        }

        protected override List<ITrainable> getTrains()
        {
            return _trains;
        }

        public override Fixed[] getCost()
        {
            return _cost;
        }

        public override bool isDepositPlace()
        {
            return false;
        }

        public override Fixed getWorkRate()
        {
            return 0.707;
        }

        public override Fixed getCapacity()
        {
            return 10;
        }

        /// <summary>
        /// Zero range goes with the missing weapon, even though a damage type is still reported
        /// below.
        /// </summary>
        public override Fixed getRange()
        {
            return 0;
        }

        public override Fixed getDamage()
        {
            return 0;
        }

        public override UnitBase.DamageType getDamageType()
        {
            return UnitBase.DamageType.FUSION;
        }

        public override bool doesAimNeeded()
        {
            return false;
        }

        public override Fixed getLifetime()
        {
            return -1;
        }
    }
}
