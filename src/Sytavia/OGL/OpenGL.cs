using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Sytavia.OGL
{
    public static class OpenGL
    {
        public static IntPtr dpyhandle;

        public static void EnableOpenGLX11(Control c) { throw new NotImplementedException(); }

        public static void DrawRectangle(Color c, float x1, float y1, float x2, float y2) { throw new NotImplementedException(); }
    }

    public class TextureFont
    {
        public TextureFont(Stream ttf, int size, float aspect, float height) { throw new NotImplementedException(); }
        public void DrawText(float x, float y, string s) { throw new NotImplementedException(); }
        public float TextLength(string s) { throw new NotImplementedException(); }
        public void SetAR(float aspect) { throw new NotImplementedException(); }
    }
}
