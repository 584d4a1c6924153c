/*
 * Creates a white explosion sprite at a point whose tear-off limit equals the given intensity and
 * whose tear-off speed is its square root; all instances share one texture loaded on first
 * request.
 */
using System;
using Sytavia.MathStuff;
using System.Drawing;
using Sytavia.OAL;
using SpaceTactics35.Properties;
using Sytavia.OGL;

namespace SpaceTactics35
{
    class ExplosionSprite: ActionSprite
    {
        static Texture texture;

        public ExplosionSprite(Vector3D p, double intensity)
            : base(p)
        {
            color = Color.White;
            tearOff = 0;
            tearOffMax = intensity;
            tearOffSpeed = (float)Math.Sqrt(intensity);
        }

        protected override Texture getTexture()
        {
            if (texture == null) texture = new Texture(Resources.tex_shockwave);
            return texture;
        }
    }
}
