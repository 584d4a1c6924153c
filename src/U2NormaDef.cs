/*
 * Defines a defence unit derived from U2Plazmodef that swaps the homing missile for a big plasma
 * globe and moves all armor onto the normal type. It lengthens its cooldown in proportion to the
 * heavier weapon's damage. Its static constructor registers a prototype under key 10022.
 */
using System.Collections.Generic;

using Sytavia.OAL;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;

using Sytavia.OGL;


namespace SpaceTactics35
{
    class U2NormaDef : U2Plazmodef
    {
        public U2NormaDef(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites) : base(pos, a, fb, o, sprites) { }
        public U2NormaDef(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites, int id)
            : base(pos, a, fb, o, sprites, id)
        {
        }
        /// <summary>
        /// Unlike the base class's static weapon, this is created per instance, so every
        /// U2NormaDef, including the prototype, builds its own globe.
        /// </summary>
        UnitBase wpn = new U2BigPlasmaGlobe(VectorFixed.Null, 0, false, null,null);

        static U2NormaDef()
        {
            UnitBase.prototypes.Add(10022, new U2NormaDef(VectorFixed.Null, 0, false, null,null));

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

        /// <summary>
        /// Only normal armor is nonzero here. This is the reverse of the base class, which gives
        /// 100 to the other three types and 0 to normal.
        /// </summary>
        public override Fixed getNormalArmor()
        {
            return 100;
        }

        public override string getName()
        {
            return "Normadef";
        }

        public override UnitBase getWeapon()
        {
            return wpn;
        }

        /// <summary>
        /// Scales the base 0.25 by the ratio of the globe's damage (250) to the base class
        /// missile's damage, and the division happens first. For example, if the missile dealt 125,
        /// the result would be 0.25 × 2 = 0.5.
        /// </summary>
        public override Fixed getCooldownTime()
        {
            return base.getCooldownTime() * (wpn.getDamage() / base.getWeapon().getDamage());
        }
    }
}
