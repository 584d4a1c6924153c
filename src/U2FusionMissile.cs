using System.Collections.Generic;
using Sytavia.CSpaceEngine;
using Sytavia.CSpaceEngine.FixedArithmetic;
using Sytavia.MathStuff;
using Sytavia.OAL;
using Sytavia.OGL;
using SpaceTactics35.Properties;

namespace SpaceTactics35
{
    /// <summary>
    /// Self-steering fusion projectile of the colony centre and the fusion ship; the laser bolt and
    /// the plasma globe change only its damage type, looks, sound and name, the big plasma globe
    /// also its size, acceleration, turn speed and damage.
    /// </summary>
    class U2FusionMissile : U2MissileBase
    {
        static Texture texture = null;
        static OpenALAdvBuffer launch = null;
        static OpenALAdvBuffer exploding = null;

        public U2FusionMissile(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites)
            : base(pos, a, fb, o, sprites)
        {
        }

        public U2FusionMissile(VectorFixed pos, Fixed a, bool fb, Player o, List<Sprite> sprites, int id)
            : base(pos, a, fb, o, sprites, id)
        {
        }

        public override bool isAutoAttackable()
        {
            return false;
        }

        public override Fixed getDamage()
        {
            return 25;
        }

        public override Fixed getSize()
        {
            return 25;
        }

        public override Fixed getAcceleration()
        {
            return 500;
        }

        public override Fixed getTurnSpeed()
        {
            return 2;
        }

        public override string getName()
        {
            return "Fúziós rakéta";
        }

        public override object getSound()
        {
            if (launch == null) launch = new OpenALAdvBuffer(Resources.snd_u2fusion);
            return launch;
        }

        public override Fixed getRange()
        {
            return 1;
        }

        public override object getTexture()
        {
            if (texture == null) texture = new Texture(Resources.tex_fusionmissile);
            return texture;
        }

        public override UnitBase.DamageType getDamageType()
        {
            return DamageType.FUSION;
        }

        /// <summary>
        /// Two seconds: at the shooters' launch speed of 1000 it outlives their range.
        /// </summary>
        public override Fixed getLifetime()
        {
            return 2;
        }

        /// <summary>
        /// Plays the fusion blast before the base death handling, while position is the impact
        /// point.
        /// </summary>
        public override void onDeath()
        {
            if (exploding == null) exploding = new OpenALAdvBuffer(Resources.snd_u2fusionexp);
            SFXSystem.SoundEffect(exploding, (Vector3D)position, (float)(0.8 + StaticRandom.rnd.NextDouble() * 0.4));
            base.onDeath();
        }
    }
}
