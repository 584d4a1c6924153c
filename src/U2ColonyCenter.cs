/*
 * Defines the colony center unit by overriding Unit's query methods with fixed values. It can
 * attack and auto-attack with a missile weapon and accepts deposits, but cannot harvest or build.
 * It trains gatherers, scouts and a rocket upgrade. The training list, the cost array, the sound
 * buffer and the texture are static and shared by every instance, and the sound and texture are
 * loaded on first request and then reused. The static constructor fills the list and the costs and
 * registers one instance in the inherited prototypes collection under key 1000 before the type is
 * first used.
 */
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.OAL;
using Sytavia.OGL;
using System.Collections.Generic;
using System.Drawing;

namespace SpaceTactics35
{
    class U2ColonyCenter : Unit
    {

        /// <summary>
        /// Stays null until getSound first runs, then holds the one buffer every colony center
        /// returns.
        /// </summary>
        static OpenALAdvBuffer oalBuffer;
        /// <summary>
        /// Returned by getTrains, so every colony center hands out this same list object.
        /// </summary>
        static List<ITrainable> _trains;
        static Texture texture;
        /// <summary>
        /// getCost returns this array itself, so a write into it would change the cost seen for
        /// every colony center.
        /// </summary>
        static Fixed[] _cost;

        /// <summary>
        /// Constructing the gatherer entry here also runs U2Gatherer's static initializers, whose
        /// own training list constructs a U2ColonyCenter, so the two types' initializers run nested
        /// inside this one.
        /// </summary>
        static U2ColonyCenter()
        {
            List<ITrainable> t = new List<ITrainable>();
            t.Add(new U2Gatherer(new VectorFixed(), 0, true, null, null));
            t.Add(new U2Scout(new VectorFixed(), 0, true, null, null));
            t.Add(new U2RocketUpgrade());
            _trains = t;
            _cost = new Fixed[] { 100, 300 };

            // The registered template is built with forBuild false, unlike the entries both
            // classes put into their training lists.
            prototypes.Add(1000, new U2ColonyCenter(new VectorFixed(), 0, false, null, null));

        }

        /// <summary>
        /// Each colony center gets its own missile instance when it is constructed, and getWeapon
        /// returns that same object on every call.
        /// </summary>
        Unit weap = new U2FusionMissile(new VectorFixed(0, 0, 0), 0, false, null, null);

        public override bool isAutoAttackable()
        {
            return true;
        }

        public override Fixed getProjectileSpeed()
        {
            return 1000;
        }

        public override Fixed getLineOfSight()
        {
            return 3000;
        }

        public override object Clone()
        {
            return base.Clone();
        }

        public override Fixed getSize()
        {
            return 200;
        }

        public override Fixed getMaxHitPoints()
        {
            return 10000;
        }

        public override Fixed getAcceleration()
        {
            return 0.1;
        }

        public override UnitBase getWeapon()
        {
            return weap;
        }

        public override Fixed getCooldownTime()
        {
            return 0.5;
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
            return true;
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

        public override Warehouse getStartingContent()
        {
            return new Warehouse();
        }

        public override bool isHarvestable()
        {
            return false;
        }

        public override Fixed getNormalArmor()
        {
            return 40;
        }

        public override Fixed getTurnSpeed()
        {
            return 0.05;
        }

        public override string getName()
        {
            return "Kolónia központ";
        }

        public override object getSound()
        {
            // The first call loads the buffer from the embedded resource, and later calls from any
            // instance reuse it.
            if (oalBuffer == null)
            {
                oalBuffer = new OpenALAdvBuffer(SpaceTactics35.Properties.Resources.snd_u2colonycenter);
            }
            return oalBuffer;
        }

        protected override List<ITrainable> getTrains()
        {
            return _trains;
        }

        override public object getTexture()
        {
            if (texture == null)
            {
                // The resource is copied into a new Bitmap before being wrapped, and the resulting
                // Texture is then kept for all colony centers.
                Bitmap bitmap = new Bitmap(SpaceTactics35.Properties.Resources.tex_u2colonycenter);
                texture = new Texture(bitmap);
            }
            return texture;
        }

        public override Fixed getTrainingTime()
        {
            return 600;
        }


        public override Fixed[] getCost()
        {
            return _cost;
        }

        public override bool isDepositPlace()
        {
            return true;
        }

        public override Fixed getWorkRate()
        {
            return 1;
        }

        public override Fixed getCapacity()
        {
            return 3000;
        }

        public override Fixed getRange()
        {
            return 800;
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

        /// <summary>
        /// Both constructors only forward to Unit: this one leaves the id to the base, and the
        /// other passes an explicit id.
        /// </summary>
        public U2ColonyCenter(VectorFixed pos, Fixed a, bool forBuild, Player owner, List<Sprite> sprites) : base(pos, a, forBuild, owner, sprites)
        {
        }

        public U2ColonyCenter(VectorFixed pos, Fixed a, bool forBuild, Player owner, List<Sprite> sprites, int id) : base(pos, a, forBuild, owner, sprites, id)
        {
        }

        public override Fixed getLifetime()
        {
            return -1;
        }
    }
}
