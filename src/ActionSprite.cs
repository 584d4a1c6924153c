/*
 * A textured square sprite that grows outward from its position and fades as it grows. control
 * widens the half-size tearOff by tearOffSpeed on each call and marks the sprite finished once it
 * passes tearOffMax. show draws the quad with an alpha that drops as it grows.
 */
using System.Drawing;
using Sytavia.MathStuff;
using Sytavia.OGL;
using Sytavia.OAL;

namespace SpaceTactics35
{
    class ActionSprite : Sprite
    {
        protected Color color;
        /// <summary>
        /// Scales a 0–255 colour channel into roughly the 0–1 range glColor4f takes, so 255 gives
        /// about 0.996.
        /// </summary>
        const double colorConv = 1 / 256.0;
        protected double tearOff;
        protected double tearOffMax = 150;
        protected double tearOffSpeed = 10;

        protected ActionSprite(Vector3D p)
            : base(p)
        {
        }
        public ActionSprite(Vector3D p,Color c)
            :base(p)
        {
            color = c;
            tearOff = 0;
            tearOffMax = 150;
            tearOffSpeed = 10;
        }
        static bool firstShow = true;
        /// <summary>
        /// Loaded on the first getTexture call and then shared by every ActionSprite; subclasses
        /// override getTexture to use their own.
        /// </summary>
        static Texture texture; 

        protected virtual Texture getTexture()
        {
            if (texture == null)
                texture = new Texture(Properties.Resources.tex_actionsprite);
            return texture;

        }

        public override void show()
        {
            getTexture().Bind();
            // Alpha is 1 − tearOff/tearOffMax, so with the defaults a tearOff of 75 gives 0.5, and
            // it reaches 0 when the quad is fully grown.
            OpenGLLibrary.glColor4f((float)(color.R * colorConv), (float)(color.G * colorConv), (float)(color.B * colorConv), (float)(1 - tearOff / tearOffMax));
            OpenGLLibrary.glBegin(OpenGLLibrary .GL_QUADS);
            OpenGLLibrary .glTexCoord2f(0, 1);
            OpenGLLibrary.glVertex2f((float)(position.x - tearOff), (float)(position.y - tearOff));
            OpenGLLibrary.glTexCoord2f(0, 0);
            OpenGLLibrary.glVertex2f((float)(position.x - tearOff), (float)(position.y + tearOff));
            OpenGLLibrary.glTexCoord2f(1, 0);
            OpenGLLibrary.glVertex2f((float)(position.x + tearOff), (float)(position.y + tearOff));
            OpenGLLibrary.glTexCoord2f(1, 1);
            OpenGLLibrary.glVertex2f((float)(position.x + tearOff), (float)(position.y - tearOff));
            OpenGLLibrary.glEnd();
        }

        public override void control()
        {
            tearOff += tearOffSpeed;
            // With speed 10 and max 150, the 16th call takes tearOff to 160, which ends the
            // sprite.
            if (tearOff > tearOffMax)
                finished = true;
        }
    }
}
