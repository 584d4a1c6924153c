/*
 * Makes a U2FusionMissile variant that deals optical damage, with its own name, texture and firing
 * sound; its other behavior comes from U2FusionMissile. U2OpticalShip uses one instance as its
 * weapon template.
 */
using System.Collections.Generic;
using Sytavia.OGL;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.CSpaceEngine;
using SpaceTactics35.Properties;
using Sytavia.OAL;

namespace SpaceTactics35
{
    class U2LaserBolt: U2FusionMissile
    {
        static Texture texture;
        static OpenALAdvBuffer oalbuf;

        public U2LaserBolt(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s)
            : base(v,a,fb,o,s)
        { }

        public U2LaserBolt(VectorFixed v, Fixed a, bool fb, Player o, List<Sprite> s, int id)
            : base(v, a, fb, o, s, id)
        {
        }

        public override DamageType getDamageType()
        {
            return DamageType.OPTICAL;
        }

        public override object getTexture()
        {
            if (texture == null) texture = new Texture(Resources.tex_u2whitebeam);
            return texture;
        }

        public override object getSound()
        {
            // Texture and sound buffer are created on first request and then shared by every laser
            // bolt.
            if (oalbuf == null) oalbuf = new OpenALAdvBuffer(Resources.snd_u2laser);
            return oalbuf;
        }

        public override string getName()
        {
            return "Fénycsomag";
        }
    };
}
