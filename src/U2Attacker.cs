/*
 * Describes a unit type as a set of overrides that hand constant stats to the Unit base, which
 * reads them through these getters. The per-type data sits in static fields shared by every
 * instance: the cost array, an empty trainables list, a single missile weapon object and the
 * bitmap. The sound buffer and the texture are built on their first request and then reused. Both
 * constructors only forward to Unit, the second one also passing an explicit id, so an instance
 * holds no state of its own beyond what the base keeps.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;

using Sytavia;
using Sytavia.OGL;
using Sytavia.OAL;

using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;

namespace SpaceTactics35
{
    class U2Attacker : Unit 
    {
        public U2Attacker(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites)
            :
            base(pos, a, fb, o, sprites)
        {  }

        public U2Attacker(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites, int id)
            :
            base(pos, a, fb, o, sprites, id) { }

        /// <summary>
        /// Built once, when the type is first initialised, with a zero vector, a zero angle, no
        /// owner and no sprite list. getWeapon returns this same object for every U2Attacker, so
        /// any change made to it is seen by all of them.
        /// </summary>
        static Unit weap = new U2SimpleMissile(new VectorFixed(), Fixed.ZERO, false, null, null);

        /// <summary>
        /// getCost returns this array itself rather than a copy, so writing to its elements changes
        /// the cost of every U2Attacker.
        /// </summary>
        static Fixed[] cst = { new Fixed(0), new Fixed(60) };

        static OpenALAdvBuffer sound = null;

        /// <summary>
        /// Nothing in this class adds to the list, so getTrains reports no trainable entries, and
        /// the one list is shared by all instances.
        /// </summary>
        static List<ITrainable> _trains = new List<ITrainable>();

        static Bitmap bmp = Properties.Resources.tex_u2attacker;

        /// <summary>
        /// Stays null until the first getTexture call builds it from bmp.
        /// </summary>
        static Texture texture = null;

        public override bool isAutoAttackable()
        {
            return true;
        }

        public override Fixed getProjectileSpeed()
        {
            return Fixed.ZERO;
        }

        public override object Clone()
        {
            return base.Clone();
        }

        public override Fixed getSize()
        {
            return new Fixed(40);
        }

        public override Fixed getMaxHitPoints()
        {
            return new Fixed(100);
        }

        public override Fixed getAcceleration()
        {
            return new Fixed(200);
        }

        public override UnitBase getWeapon()
        {
            return weap;
        }

        public override Fixed getCooldownTime()
        {
            return Fixed.ONE;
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
            return true;
        }

        public override Fixed getFusionArmor()
        {
            return Fixed.ZERO;
        }

        public override Fixed getOpticalArmor()
        {
            return Fixed.ZERO;
        }

        public override Fixed getElectricArmor()
        {
            return Fixed.ZERO;
        }

        public override Fixed getNormalArmor()
        {
            return Fixed.ZERO;
        }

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
            return new Fixed(3);
        }

        public override String getName()
        {
            return "Rakétahajó";
        }

        public override Object getSound()
        {
            // The buffer is created from the resource on the first call and kept in the static
            // field, so later calls from any instance return the same buffer.
            if (sound == null) sound = new OpenALAdvBuffer(Properties.Resources.snd_attacker);
            return sound;
        }


        protected override List<ITrainable> getTrains()
        {
            return _trains;
        }

        public override Fixed getWorkRate()
        {
            return Fixed.ONE;
        }

        public override Fixed getCapacity()
        {
            return Fixed.ZERO;
        }

        public override Fixed getRange()
        {
            return new Fixed(400);
        }

        public override object getTexture()
        {
            // Creates the texture only once and then returns the cached object, so every instance
            // draws with the same Texture.
            if (texture == null) texture = new Texture(bmp);
            return texture;
        }

        public override Fixed getTrainingTime()
        {
            return new Fixed(20);
        }

        /// <summary>
        /// The unit's own damage and projectile speed are both zero, while getWeapon returns the
        /// missile object.
        /// </summary>
        public override Fixed getDamage()
        {
            return Fixed.ZERO;
        }

        public override DamageType getDamageType()
        {
            return DamageType.FUSION;
        }


        public override bool doesAimNeeded()
        {
            return true;
        }

        public override Fixed getLifetime()
        {
            return new Fixed(-1);
        }

        public override Fixed getLineOfSight()
        {
            return new Fixed(700);
        }
    }
}
