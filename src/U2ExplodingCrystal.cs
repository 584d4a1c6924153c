/*
 * Defines a self-destructive unit type whose stats are constants returned to the Unit base through
 * overrides. It has no weapon and needs no aim, yet it reports that it can attack, and its damage,
 * damage type and short range are given directly on the unit. The cost, the empty trainables list
 * and the bitmap are static and shared by every instance. The sound buffer and texture are created
 * on their first request and cached in static fields. Both constructors simply forward to Unit,
 * the second one with an explicit id.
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
    class U2ExplodingCrystal : Unit
    {
        public U2ExplodingCrystal(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites)
            :
            base(pos, a, fb, o, sprites)
        { }

        public U2ExplodingCrystal(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites, int id)
            :
            base(pos, a, fb, o, sprites, id) { }

        /// <summary>
        /// getCost returns this array by reference, so a change to its elements applies to every
        /// U2ExplodingCrystal.
        /// </summary>
        static Fixed[] cst = { new Fixed(300), new Fixed(100) };

        static OpenALAdvBuffer sound = null;

        /// <summary>
        /// Nothing in this class adds to the list, so getTrains lists nothing to train, and all
        /// instances share it.
        /// </summary>
        static List<ITrainable> _trains = new List<ITrainable>();

        static Bitmap texbmp = Properties.Resources.tex_u2explodingcrystal;
        static Texture texture = null;

        public override bool isAutoAttackable()
        {
            return true;
        }

        public override Fixed getProjectileSpeed()
        {
            return Fixed.ZERO;
        }

        public override Fixed getLineOfSight()
        {
            return new Fixed(100);
        }

        public override object Clone()
        {
            return base.Clone();
        }

        public override Fixed getSize()
        {
            return new Fixed(90);
        }

        public override Fixed getMaxHitPoints()
        {
            return new Fixed(200);
        }

        public override Fixed getAcceleration()
        {
            return new Fixed(400);
        }

        /// <summary>
        /// Returns no weapon object. Unlike U2Attacker, the damage of 1400, the fusion damage type
        /// and the range of 10 are reported by the unit itself through getDamage, getDamageType and
        /// getRange.
        /// </summary>
        public override UnitBase getWeapon()
        {
            return null;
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

        /// <summary>
        /// Set to true here, together with no weapon and doesAimNeeded returning false.
        /// </summary>
        public override bool isSelfDestructive()
        {
            return true;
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

        /// <summary>
        /// Each of the four armor getters returns the same value of 20.
        /// </summary>
        public override Fixed getFusionArmor()
        {
            return new Fixed(20);
        }

        public override Fixed getOpticalArmor()
        {
            return new Fixed(20);
        }

        public override Fixed getElectricArmor()
        {
            return new Fixed(20);
        }

        public override Fixed getNormalArmor()
        {
            return new Fixed(20);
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
            return new Fixed(60);
        }

        public override String getName()
        {
            return "Robbanó kristály";
        }

        public override Object getSound()
        {
            // Creates the buffer from the resource on the first request and keeps it in the static
            // field for all later calls and instances.
            if (sound == null) sound = new OpenALAdvBuffer(Properties.Resources.snd_crbomb);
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
            return new Fixed(10);
        }

        public override object getTexture()
        {
            // Built from texbmp only once, so every instance returns and draws the same Texture
            // object.
            if (texture == null) texture = new Texture(texbmp);
            return texture;
        }

        public override Fixed getTrainingTime()
        {
            return new Fixed(100);
        }

        public override Fixed getDamage()
        {
            return new Fixed(1400);
        }

        public override DamageType getDamageType()
        {
            return DamageType.FUSION;
        }

        public override bool doesAimNeeded()
        {
            // Returns false, while U2Attacker returns true here.
            return false;
        }

        public override Fixed getLifetime()
        {
            return new Fixed(-1);
        }
    }
}
