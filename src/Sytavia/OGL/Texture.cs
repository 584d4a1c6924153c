/*
 * Copies a bitmap into a new OpenGL texture name, flipping the rows so the image's top row ends up
 * at the top under GL's bottom-left origin. The constructor issues GL calls, so a context must be
 * current when it runs. Afterwards, Bind and BindNone select or clear GL_TEXTURE_2D, and
 * SetTexParami adjusts this texture's parameters.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Sytavia.OGL
{
    /// <summary>
    /// A bitmap uploaded to OpenGL with its alpha; the bottom row of the bitmap is texture row 0.
    /// </summary>
    public class Texture
    {
        /// <summary>
        /// Texture name from glGenTextures, used by every later bind.
        /// </summary>
        private uint id;

        public Texture(Bitmap bmp)
        {
            int w = bmp.Width;
            int h = bmp.Height;
            // LockBits converts to 32bpp ARGB. On little-endian memory that lays out each pixel as
            // B, G, R, A bytes, which matches the GL_BGRA format given to glTexImage2D.
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            byte[] pixels = new byte[w * h * 4];
            for (int row = 0; row < h; row++)
                Marshal.Copy(data.Scan0 + row * data.Stride, pixels, (h - 1 - row) * w * 4, w * 4);
            bmp.UnlockBits(data);
            OpenGLLibrary.glGenTextures(1, out id);
            OpenGLLibrary.glBindTexture(OpenGLLibrary.GL_TEXTURE_2D, id);
            OpenGLLibrary.glTexParameteri(OpenGLLibrary.GL_TEXTURE_2D, OpenGLLibrary.GL_TEXTURE_MIN_FILTER, (int)OpenGLLibrary.GL_LINEAR);
            OpenGLLibrary.glTexParameteri(OpenGLLibrary.GL_TEXTURE_2D, OpenGLLibrary.GL_TEXTURE_MAG_FILTER, (int)OpenGLLibrary.GL_LINEAR);
            // Pinned so the garbage collector cannot move the array while GL reads from the
            // address.
            GCHandle pin = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            OpenGLLibrary.glTexImage2D(OpenGLLibrary.GL_TEXTURE_2D, 0, (int)OpenGLLibrary.GL_RGBA, w, h, 0,
                OpenGLLibrary.GL_BGRA, OpenGLLibrary.GL_UNSIGNED_BYTE, pin.AddrOfPinnedObject());
            pin.Free();
        }

        public void Bind()
        {
            OpenGLLibrary.glBindTexture(OpenGLLibrary.GL_TEXTURE_2D, id);
        }

        public static void BindNone()
        {
            OpenGLLibrary.glBindTexture(OpenGLLibrary.GL_TEXTURE_2D, 0);
        }

        /// <summary>
        /// Binds first because glTexParameteri acts on whichever texture is currently bound.
        /// </summary>
        public void SetTexParami(uint pname, uint param)
        {
            Bind();
            OpenGLLibrary.glTexParameteri(OpenGLLibrary.GL_TEXTURE_2D, pname, (int)param);
        }
    }
}
