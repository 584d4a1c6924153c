using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Sytavia.OGL
{
    public static class OpenGL
    {
        /// <summary>
        /// The X Display* of Mono's Windows Forms, which the window and the GL context share.
        /// </summary>
        public static IntPtr dpyhandle;

        private const int GLX_RGBA = 4;
        private const int GLX_DOUBLEBUFFER = 5;
        private const int GLX_RED_SIZE = 8;
        private const int GLX_GREEN_SIZE = 9;
        private const int GLX_BLUE_SIZE = 10;
        private const int GLX_HEIGHT = 0x801E;

        /// <summary>
        /// Makes a GLX context on the control's X window (its Handle under Mono) and makes it
        /// current on the calling thread.
        /// </summary>
        public static void EnableOpenGLX11(Control c)
        {
            Type x11 = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic;
            dpyhandle = (IntPtr)x11.GetField("DisplayHandle", flags).GetValue(null);
            int screen = (int)x11.GetField("ScreenNo", flags).GetValue(null);
            int[] attributes = { GLX_RGBA, GLX_DOUBLEBUFFER, GLX_RED_SIZE, 8, GLX_GREEN_SIZE, 8, GLX_BLUE_SIZE, 8, 0 };
            IntPtr visual = OpenGLLibrary.glXChooseVisual(dpyhandle, screen, attributes);
            if (visual == IntPtr.Zero)
                throw new InvalidOperationException("Nincs megfelelő OpenGL visual.");
            IntPtr context = OpenGLLibrary.glXCreateContext(dpyhandle, visual, IntPtr.Zero, true);
            if (context == IntPtr.Zero || !OpenGLLibrary.glXMakeCurrent(dpyhandle, c.Handle, context))
                throw new InvalidOperationException("Az OpenGL környezet nem hozható létre.");
        }

        /// <summary>
        /// Mono makes a decorated form's X client window taller than its ClientSize by the frame,
        /// and GL counts viewport rows from the bottom of that window: this puts the viewport at
        /// the visible top.
        /// </summary>
        public static void fitViewport(Control c)
        {
            uint height = (uint)c.ClientSize.Height;
            OpenGLLibrary.glXQueryDrawable(dpyhandle, c.Handle, GLX_HEIGHT, ref height);
            OpenGLLibrary.glViewport(0, (int)height - c.ClientSize.Height, c.ClientSize.Width, c.ClientSize.Height);
        }

        /// <summary>
        /// The outline of the rectangle between the two corners; the colour stays set.
        /// </summary>
        public static void DrawRectangle(Color c, float x1, float y1, float x2, float y2)
        {
            OpenGLLibrary.glColor4f(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f);
            OpenGLLibrary.glBegin(OpenGLLibrary.GL_LINE_LOOP);
            OpenGLLibrary.glVertex2f(x1, y1);
            OpenGLLibrary.glVertex2f(x2, y1);
            OpenGLLibrary.glVertex2f(x2, y2);
            OpenGLLibrary.glVertex2f(x1, y2);
            OpenGLLibrary.glEnd();
        }
    }

    /// <summary>
    /// A TrueType font rendered into one texture, white glyphs on transparent; text takes the
    /// current GL colour.
    /// </summary>
    public class TextureFont
    {
        private const int COLUMNS = 16;

        private struct Glyph
        {
            /// <summary>
            /// Top-left texture corner, texture width, and the advance in pixels.
            /// </summary>
            public float s, t, ds, w;
        }

        private Dictionary<char, Glyph> glyphs = new Dictionary<char, Glyph>();
        private Texture texture;
        private float cellT, cellHeight;
        private float aspect, height;

        public TextureFont(Stream ttf, int size, float aspect, float height)
        {
            this.aspect = aspect;
            this.height = height;
            List<char> chars = new List<char>();
            for (int i = 32; i < 256; i++)
                if (i < 127 || i >= 160)
                    chars.Add((char)i);
            chars.AddRange(new char[] { 'Ő', 'ő', 'Ű', 'ű' });

            PrivateFontCollection collection = loadFont(ttf);
            FontFamily family = collection.Families[0];
            FontStyle style = family.IsStyleAvailable(FontStyle.Bold) ? FontStyle.Bold : FontStyle.Regular;
            Font font = new Font(family, size, style, GraphicsUnit.Pixel);
            try
            {
                font.GetHeight();
            }
            catch (ArgumentException)
            {
                // libgdiplus built on Pango cannot draw fonts of a private collection; the
                // installed font of the same family name stands in.
                font = new Font(family.Name, size, style, GraphicsUnit.Pixel);
            }
            StringFormat format = new StringFormat(StringFormat.GenericTypographic);
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

            int cellW = size * 3 / 2, cellH = (int)System.Math.Ceiling(font.GetHeight()) + 2;
            int rows = (chars.Count + COLUMNS - 1) / COLUMNS;
            Bitmap atlas = new Bitmap(COLUMNS * cellW, rows * cellH);
            cellT = (float)cellH / atlas.Height;
            cellHeight = cellH;
            using (Graphics g = Graphics.FromImage(atlas))
            {
                g.Clear(Color.Transparent);
                g.TextRenderingHint = TextRenderingHint.AntiAlias;
                for (int i = 0; i < chars.Count; i++)
                {
                    int x = i % COLUMNS * cellW, y = i / COLUMNS * cellH;
                    string ch = chars[i].ToString();
                    g.DrawString(ch, font, Brushes.White, x, y, format);
                    Glyph gl = new Glyph();
                    gl.w = System.Math.Min(g.MeasureString(ch, font, PointF.Empty, format).Width, cellW);
                    gl.s = (float)x / atlas.Width;
                    gl.t = 1f - (float)y / atlas.Height;
                    gl.ds = gl.w / atlas.Width;
                    glyphs[chars[i]] = gl;
                }
            }
            texture = new Texture(atlas);
            Texture.BindNone();
        }

        /// <summary>
        /// libgdiplus may refuse a font from memory; then the bytes go through a temporary file.
        /// </summary>
        private static PrivateFontCollection loadFont(Stream ttf)
        {
            MemoryStream ms = new MemoryStream();
            ttf.CopyTo(ms);
            byte[] data = ms.ToArray();
            PrivateFontCollection collection = new PrivateFontCollection();
            IntPtr memory = Marshal.AllocCoTaskMem(data.Length);
            Marshal.Copy(data, 0, memory, data.Length);
            try
            {
                collection.AddMemoryFont(memory, data.Length);
            }
            catch (Exception)
            {
            }
            if (collection.Families.Length > 0)
                return collection;
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, data);
            collection.AddFontFile(path);
            return collection;
        }

        public void DrawText(float x, float y, string s)
        {
            texture.Bind();
            float scale = height / cellHeight;
            OpenGLLibrary.glBegin(OpenGLLibrary.GL_QUADS);
            foreach (char c in s)
            {
                Glyph g;
                if (!glyphs.TryGetValue(c, out g))
                    continue;
                float w = g.w * scale / aspect;
                OpenGLLibrary.glTexCoord2f(g.s, g.t);
                OpenGLLibrary.glVertex2f(x, y);
                OpenGLLibrary.glTexCoord2f(g.s, g.t - cellT);
                OpenGLLibrary.glVertex2f(x, y + height);
                OpenGLLibrary.glTexCoord2f(g.s + g.ds, g.t - cellT);
                OpenGLLibrary.glVertex2f(x + w, y + height);
                OpenGLLibrary.glTexCoord2f(g.s + g.ds, g.t);
                OpenGLLibrary.glVertex2f(x + w, y);
                x += w;
            }
            OpenGLLibrary.glEnd();
            Texture.BindNone();
        }

        public float TextLength(string s)
        {
            float length = 0;
            Glyph g;
            foreach (char c in s)
                if (glyphs.TryGetValue(c, out g))
                    length += g.w;
            return length * height / cellHeight / aspect;
        }

        public void SetAR(float aspect)
        {
            this.aspect = aspect;
        }
    }
}
