/*
 * Makes a U2FusionMissile variant that deals electric damage, with its own name, texture and
 * firing sound, inheriting everything else. U2ElectricShip keeps one instance as its weapon
 * template.
 */
using System.Collections.Generic;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.CSpaceEngine;
using Sytavia.OGL;
using SpaceTactics35.Properties;
using Sytavia.OAL;

namespace SpaceTactics35
{
    class U2PlasmaGlobe: U2FusionMissile
    {
        static Texture texture;
        static OpenALAdvBuffer oalbuf;

        public U2PlasmaGlobe(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s)
            : base(v,a,fb,o,s)
        { }

        public U2PlasmaGlobe(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s, int id)
            : base(v, a, fb, o, s, id)
        {
        }

        public override DamageType getDamageType()
        {
            return DamageType.ELECTRIC;
        }

        public override object getTexture()
        {
            if (texture == null) texture = new Texture(Resources.tex_u2plasmaglobe);
            return texture;
        }

        public override object getSound()
        {
            // The sound buffer, like the texture, is loaded on first request and kept in a static
            // field for every plasma globe.
            if (oalbuf == null) oalbuf = new OpenALAdvBuffer(Resources.snd_u2plasma);
            return oalbuf;
        }

        public override string getName()
        {
            return "Plazmagolyó";
        }
    };
}
