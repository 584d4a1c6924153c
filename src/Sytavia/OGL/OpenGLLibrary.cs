/*
 * Binds through P/Invoke the fixed-function OpenGL calls and the GLX window-system calls that live
 * in libGL.so.1, along with the enum values those calls take. The drawing calls and state toggles
 * are public, so game code can issue immediate-mode glBegin, glVertex and glEnd sequences
 * directly. Texture creation and GLX context setup stay internal, and Texture uses them. Every GL
 * call acts on the context that is current on the calling thread, so glXMakeCurrent must have
 * succeeded before the other functions have any effect.
 */
using System;
using System.Runtime.InteropServices;

namespace Sytavia.OGL
{
    /// <summary>
    /// The system OpenGL (libGL.so.1) and its GLX part: the functions and constants the game draws
    /// with.
    /// </summary>
    public static class OpenGLLibrary
    {
        /// <summary>
        /// The runtime resolves this library on the first call, not when the class loads. If the
        /// library is missing, that first call throws DllNotFoundException.
        /// </summary>
        private const string LIB = "libGL.so.1";

        /// <summary>
        /// Primitive modes for glBegin. The OpenGL specification fixes these values, so they must
        /// match it exactly.
        /// </summary>
        public const uint GL_POINTS = 0x0000;
        public const uint GL_LINES = 0x0001;
        public const uint GL_LINE_LOOP = 0x0002;
        public const uint GL_TRIANGLES = 0x0004;
        public const uint GL_QUADS = 0x0007;
        public const uint GL_QUAD_STRIP = 0x0008;
        /// <summary>
        /// Comparison function for glAlphaFunc.
        /// </summary>
        public const uint GL_ALWAYS = 0x0207;
        /// <summary>
        /// Factors for glBlendFunc. Pairing SRC_ALPHA with ONE_MINUS_SRC_ALPHA gives ordinary alpha
        /// blending: a source alpha of 0.25 keeps 75% of the colour already in the buffer.
        /// </summary>
        public const uint GL_SRC_ALPHA = 0x0302;
        public const uint GL_ONE_MINUS_SRC_ALPHA = 0x0303;
        /// <summary>
        /// Capabilities switched with glEnable and glDisable.
        /// </summary>
        public const uint GL_CULL_FACE = 0x0B44;
        public const uint GL_ALPHA_TEST = 0x0BC0;
        public const uint GL_BLEND = 0x0BE2;
        public const uint GL_SCISSOR_TEST = 0x0C11;
        public const uint GL_TEXTURE_2D = 0x0DE1;
        /// <summary>
        /// Matrix stacks chosen with glMatrixMode before glLoadIdentity or glOrtho.
        /// </summary>
        public const uint GL_MODELVIEW = 0x1700;
        public const uint GL_PROJECTION = 0x1701;
        /// <summary>
        /// Filter values are handed to glTexParameteri cast to int, even though they are declared
        /// uint here.
        /// </summary>
        public const uint GL_LINEAR = 0x2601;
        public const uint GL_TEXTURE_MAG_FILTER = 0x2800;
        public const uint GL_TEXTURE_MIN_FILTER = 0x2801;
        /// <summary>
        /// Mask bit for glClear.
        /// </summary>
        public const uint GL_COLOR_BUFFER_BIT = 0x4000;
        /// <summary>
        /// Internal because only the texture upload uses them. RGBA is the stored format, while
        /// BGRA with unsigned bytes describes how the source memory is laid out.
        /// </summary>
        internal const uint GL_RGBA = 0x1908;
        internal const uint GL_BGRA = 0x80E1;
        internal const uint GL_UNSIGNED_BYTE = 0x1401;

        /// <summary>
        /// glBegin opens a primitive, vertex calls fill it and glEnd closes it. Between the two,
        /// only vertex, colour and texture-coordinate calls are valid.
        /// </summary>
        [DllImport(LIB)] public static extern void glBegin(uint mode);
        [DllImport(LIB)] public static extern void glEnd();
        [DllImport(LIB)] public static extern void glVertex2f(float x, float y);
        [DllImport(LIB)] public static extern void glVertex3f(float x, float y, float z);
        [DllImport(LIB)] public static extern void glTexCoord2f(float s, float t);
        [DllImport(LIB)] public static extern void glColor3f(float r, float g, float b);
        [DllImport(LIB)] public static extern void glColor4f(float r, float g, float b, float a);
        /// <summary>
        /// Multiplies the current matrix rather than replacing it, so glLoadIdentity usually comes
        /// first to avoid stacking projections.
        /// </summary>
        [DllImport(LIB)] public static extern void glOrtho(double left, double right, double bottom, double top, double zNear, double zFar);
        [DllImport(LIB)] public static extern void glPointSize(float size);
        [DllImport(LIB)] public static extern void glScissor(int x, int y, int width, int height);
        [DllImport(LIB)] public static extern void glViewport(int x, int y, int width, int height);
        [DllImport(LIB)] public static extern void glAlphaFunc(uint func, float reference);
        [DllImport(LIB)] public static extern void glBlendFunc(uint sfactor, uint dfactor);
        [DllImport(LIB)] public static extern void glClear(uint mask);
        [DllImport(LIB)] public static extern void glClearColor(float r, float g, float b, float a);
        [DllImport(LIB)] public static extern void glEnable(uint cap);
        [DllImport(LIB)] public static extern void glDisable(uint cap);
        [DllImport(LIB)] public static extern void glMatrixMode(uint mode);
        [DllImport(LIB)] public static extern void glLoadIdentity();
        /// <summary>
        /// Presents the back buffer of a double-buffered GLX drawable. It is exported from the same
        /// library as the GL calls.
        /// </summary>
        [DllImport(LIB)] public static extern void glXSwapBuffers(IntPtr display, IntPtr drawable);

        /// <summary>
        /// Declared with a single out uint, so it can receive only one name and n has to stay 1.
        /// </summary>
        [DllImport(LIB)] internal static extern void glGenTextures(int n, out uint textures);
        [DllImport(LIB)] internal static extern void glBindTexture(uint target, uint texture);
        [DllImport(LIB)] internal static extern void glTexParameteri(uint target, uint pname, int param);
        /// <summary>
        /// GLX requires the attribute list to end with a zero. The call returns IntPtr.Zero when no
        /// visual matches.
        /// </summary>
        [DllImport(LIB)] internal static extern IntPtr glXChooseVisual(IntPtr display, int screen, int[] attributes);
        /// <summary>
        /// Passing direct as true asks for a direct rendering context.
        /// </summary>
        [DllImport(LIB)] internal static extern IntPtr glXCreateContext(IntPtr display, IntPtr visual, IntPtr shareList, bool direct);
        /// <summary>
        /// Returns false when binding fails. In that case nothing drawn afterwards reaches the
        /// drawable.
        /// </summary>
        [DllImport(LIB)] internal static extern bool glXMakeCurrent(IntPtr display, IntPtr drawable, IntPtr context);
        /// <summary>
        /// The queried attribute is written back through value.
        /// </summary>
        [DllImport(LIB)] internal static extern void glXQueryDrawable(IntPtr display, IntPtr drawable, int attribute, ref uint value);
        /// <summary>
        /// The pixels pointer must stay valid and unmoved until the call returns, which is why
        /// Texture pins its array first.
        /// </summary>
        [DllImport(LIB)] internal static extern void glTexImage2D(uint target, int level, int internalFormat, int width, int height, int border, uint format, uint type, IntPtr pixels);
    }
}
