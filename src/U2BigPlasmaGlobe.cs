/*
 * Defines a larger plasma globe projectile by overriding its parent's turn speed, size,
 * acceleration and damage. It also supplies its own sound. U2NormaDef creates one of these as its
 * weapon.
 */
using System.Collections.Generic;

using Sytavia.OAL;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;

using Sytavia.OGL;


namespace SpaceTactics35
{
    class U2BigPlasmaGlobe : U2PlasmaGlobe
    {
        public U2BigPlasmaGlobe(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites) : base(pos, a, fb, o, sprites) { }
        public U2BigPlasmaGlobe(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites, int id)
            : base(pos, a, fb, o, sprites, id)
        {
        }

        public override string getName()
        {
            return "Nagy plazma gömb";
        }

        public override Fixed getTurnSpeed()
        {
            return 4;
        }

        /// <summary>
        /// One buffer is shared by every instance. It is created from the embedded resource on the
        /// first getSound call and reused afterwards.
        /// </summary>
        static OpenALAdvBuffer oalbuf;

        static U2BigPlasmaGlobe() { }

        public override object getSound()
        {
            if (oalbuf == null) oalbuf = new OpenALAdvBuffer(Properties.Resources.snd_u2bigplasma);
            return oalbuf;
        }

        public override Fixed getSize()
        {
            return 80;
        }

        public override Fixed getAcceleration()
        {
            return 1500.0;
        }

        /// <summary>
        /// U2NormaDef divides this 250 by its base class weapon's damage to scale its cooldown, so
        /// changing it also changes that unit's fire rate.
        /// </summary>
        public override Fixed getDamage()
        {
            return 250;
        }
    }
}
