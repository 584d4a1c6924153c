/*
 * A fire flash: an ActionSprite with its own texture, a white tint and a size and speed set from
 * intensity.
 */
using System;
using System.Drawing;
using Sytavia.MathStuff;
using Sytavia.OGL;
using Sytavia.OAL;

namespace SpaceTactics35
{
    class FireSprite : ActionSprite
    {
        static Texture texture;

        public FireSprite(Vector3D p, double intensity)
            :base(p)
        {
            color = Color.White;
            // It starts half grown at half opacity; intensity 100 gives tearOff 50 and a step of
            // 0.5, so it finishes after 101 control calls.
            tearOff = intensity / 2;
            tearOffMax = intensity;
            tearOffSpeed = Math.Sqrt(intensity) * 0.05;
        }

        protected override Texture getTexture()
        {
            if (texture == null)
                texture = new Texture(Properties.Resources.tex_firesprite);
            return texture;
        }
    }
}
