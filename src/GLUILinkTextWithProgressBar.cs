/*
 * Draws a clickable text link over a horizontal progress bar: a frame colored by pressed state, a
 * bluish fill covering the given fraction of the width, then the text in the frame color. Progress
 * is set at construction or through setProgress and read on each draw.
 */
using Sytavia.OGL;
using System.Drawing;

namespace SpaceTactics35
{
    class GLUILinkTextWithProgressBar: GLUILinkText
    {
        /// <summary>
        /// Turns a 0–255 color byte into a float for glColor3f; 255 becomes about 0.996.
        /// </summary>
        const double colorMultiplier = 1.0 / 256.0;

        protected double progress;

        public GLUILinkTextWithProgressBar(double left, double top, double width, double height, string str, TextureFont tf, double prog)
            : base(left, top, width, height, str, tf)
        {
            text = str;
            font = tf;
            progress = prog;
        }

        public GLUILinkTextWithProgressBar(double left, double top, double width, double height, string str, double prog)
            : this(left, top, width, height, str, fontLink, prog)
        { }

        public void setProgress(double prg)
        {
            progress = prg;
        }

        public override bool draw()
        {
            Color c;
            if (pressed) c = Color.Yellow;
            else c = Color.Green;
            Texture.BindNone();
            OpenGL.DrawRectangle(c, (float)left, (float)top, (float)(left + width), (float)(top + height));
            OpenGLLibrary.glColor3f(0.5f,0.5f,1);
            OpenGLLibrary.glBegin(OpenGLLibrary.GL_QUADS);
            OpenGLLibrary.glVertex2f((float)left,(float)top); 
            OpenGLLibrary.glVertex2f((float)left,(float)(top+height));
            // The fill's right edge is left + width*progress, so width 200 at progress 0.25 fills
            // 50 units; progress is used unclamped.
            OpenGLLibrary.glVertex2f((float)(left + width*progress), (float)(top + height));
            OpenGLLibrary.glVertex2f((float)(left + width*progress), (float)top);
            OpenGLLibrary.glEnd();
            OpenGLLibrary.glColor3f((float)(c.R * colorMultiplier), (float)(c.G * colorMultiplier), (float)(c.B * colorMultiplier));
            font.DrawText((float)left, (float)top, text);
            return true;
        }

    }
}
