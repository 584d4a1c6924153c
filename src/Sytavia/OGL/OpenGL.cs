using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Sytavia.OGL
{
    public static class OpenGLLibrary
    {
        public const uint GL_POINTS = 0x0000;
        public const uint GL_LINES = 0x0001;
        public const uint GL_LINE_LOOP = 0x0002;
        public const uint GL_TRIANGLES = 0x0004;
        public const uint GL_QUADS = 0x0007;
        public const uint GL_QUAD_STRIP = 0x0008;
        public const uint GL_ALWAYS = 0x0207;
        public const uint GL_SRC_ALPHA = 0x0302;
        public const uint GL_ONE_MINUS_SRC_ALPHA = 0x0303;
        public const uint GL_CULL_FACE = 0x0B44;
        public const uint GL_ALPHA_TEST = 0x0BC0;
        public const uint GL_BLEND = 0x0BE2;
        public const uint GL_SCISSOR_TEST = 0x0C11;
        public const uint GL_TEXTURE_2D = 0x0DE1;
        public const uint GL_MODELVIEW = 0x1700;
        public const uint GL_PROJECTION = 0x1701;
        public const uint GL_LINEAR = 0x2601;
        public const uint GL_TEXTURE_MAG_FILTER = 0x2800;
        public const uint GL_TEXTURE_MIN_FILTER = 0x2801;
        public const uint GL_COLOR_BUFFER_BIT = 0x4000;

        public static void glBegin(uint mode) { throw new NotImplementedException(); }
        public static void glEnd() { throw new NotImplementedException(); }
        public static void glVertex2f(float x, float y) { throw new NotImplementedException(); }
        public static void glVertex3f(float x, float y, float z) { throw new NotImplementedException(); }
        public static void glTexCoord2f(float s, float t) { throw new NotImplementedException(); }
        public static void glColor3f(float r, float g, float b) { throw new NotImplementedException(); }
        public static void glColor4f(float r, float g, float b, float a) { throw new NotImplementedException(); }
        public static void glOrtho(double l, double r, double b, double t, double n, double f) { throw new NotImplementedException(); }
        public static void glPointSize(float s) { throw new NotImplementedException(); }
        public static void glScissor(int x, int y, int w, int h) { throw new NotImplementedException(); }
        public static void glViewport(int x, int y, int w, int h) { throw new NotImplementedException(); }
        public static void glAlphaFunc(uint func, float r) { throw new NotImplementedException(); }
        public static void glBlendFunc(uint s, uint d) { throw new NotImplementedException(); }
        public static void glClear(uint mask) { throw new NotImplementedException(); }
        public static void glClearColor(float r, float g, float b, float a) { throw new NotImplementedException(); }
        public static void glEnable(uint cap) { throw new NotImplementedException(); }
        public static void glDisable(uint cap) { throw new NotImplementedException(); }
        public static void glMatrixMode(uint mode) { throw new NotImplementedException(); }
        public static void glLoadIdentity() { throw new NotImplementedException(); }
        public static void glXSwapBuffers(IntPtr display, IntPtr drawable) { throw new NotImplementedException(); }
    }

    public static class OpenGL
    {
        public static IntPtr dpyhandle;

        public static void EnableOpenGLX11(Control c) { throw new NotImplementedException(); }

        public static void DrawRectangle(Color c, float x1, float y1, float x2, float y2) { throw new NotImplementedException(); }
    }

    public class Texture
    {
        public Texture(Bitmap bmp) { throw new NotImplementedException(); }
        public void Bind() { throw new NotImplementedException(); }
        public static void BindNone() { throw new NotImplementedException(); }
        public void SetTexParami(uint pname, uint param) { throw new NotImplementedException(); }
    }

    public class TextureFont
    {
        public TextureFont(Stream ttf, int size, float aspect, float height) { throw new NotImplementedException(); }
        public void DrawText(float x, float y, string s) { throw new NotImplementedException(); }
        public float TextLength(string s) { throw new NotImplementedException(); }
        public void SetAR(float aspect) { throw new NotImplementedException(); }
    }
}
