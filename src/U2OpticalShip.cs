/*
 * Defines a variant of the fusion ship that fires the shared laser-bolt template, costs 300 of the
 * first resource and none of the second, and has no sound. Texture, name and three armor values
 * are replaced; every other stat comes from U2FusionShip.
 */
using System.Collections.Generic;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.CSpaceEngine;
using Sytavia.OGL;
using SpaceTactics35.Properties;

namespace SpaceTactics35
{
    class U2OpticalShip:U2FusionShip
    {
        public U2OpticalShip(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s)
            : base(v,a,fb,o,s)
        { 
        }

        public U2OpticalShip(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s, int id)
            : base(v, a, fb, o, s, id)
        {
        }

        static Texture texture = null;
        /// <summary>
        /// Built once with no owner or sprite list and returned to every optical ship.
        /// </summary>
        static UnitBase wpn = new U2LaserBolt(new VectorFixed(), Fixed.ZERO, false, null, null);
        static Fixed[] cst = { 300, 0 };

        public override object getTexture()
        {
            if (texture == null) texture = new Texture(Resources.tex_u2opticalship);
            return texture;
        }

        public override UnitBase getWeapon()
        {
            return wpn;
        }

        public override object getSound()
        {
            return null;
        }

        public override Fixed[] getCost()
        {
            return cst;
        }

        public override string getName()
        {
            return "Lézerhajó";
        }

        /// <summary>
        /// Armor rotates again: electric 60, fusion -20, optical 20, against the fusion ship's -20,
        /// 20, 60.
        /// </summary>
        public override Fixed getElectricArmor()
        {
            return 60;
        }

        public override Fixed getFusionArmor()
        {
            return -20;
        }

        public override Fixed getOpticalArmor()
        {
            return 20;
        }
        
    }
}
