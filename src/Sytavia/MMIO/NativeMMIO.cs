/*
 * Declares the winmm.dll multimedia file I/O calls and their data layouts, used to open a file,
 * descend into RIFF chunks, read bytes and close the handle. The handle returned by mmioOpen is
 * passed to mmioDescend, mmioRead and mmioClose, so it must stay open until the last read. The
 * structs use sequential layout so their fields line up with the native records that the library
 * fills in. mmioFOURCC packs four characters into the chunk identifiers that mmioDescend compares
 * against when MMIO_FINDRIFF or MMIO_FINDCHUNK is given.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Sytavia.MMIO
{
    class NativeMMIO
    {
        /// <summary>
        /// Mirrors the native I/O state record field for field, so adding, removing or reordering
        /// fields shifts every later offset.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct mmioInfo
        {
            //info required for input and output
            public UInt32 dwFlags;
            public UInt32 fccIOProc;
            public mmioProc pIOProc;
            public UInt32 wErrorRet;
            public IntPtr hTask;

            //info only required for buffering
            public int cchBuffer;
            [MarshalAs(UnmanagedType.LPStr)]
            public StringBuilder pchBuffer;
            [MarshalAs(UnmanagedType.LPStr)]
            public StringBuilder pchNext;
            [MarshalAs(UnmanagedType.LPStr)]
            public StringBuilder pchEndRead;
            [MarshalAs(UnmanagedType.LPStr)]
            public StringBuilder pchEndWrite;
            public int lBufOffset;

            //info returned from mmioinfo when reading
            public int lDiskOffset;
            /// <summary>
            /// Fixed to three elements to match the inline native array; the array must have exactly
            /// this length when the struct is marshalled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public UInt32[] adwInfo;

            //Reserved for use
            public UInt32 dwReserved1;
            public UInt32 dwReserved2;

            public IntPtr hmmio;
        };

        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct mmckInfo
        {
            public UInt32 ckid;
            public UInt32 cksize;
            public UInt32 fccType;
            public UInt32 dwDataOffset;
            public UInt32 dwFlags;
        }

        /// <summary>
        /// Callback shape for a custom I/O procedure, stored in mmioInfo.pIOProc.
        /// </summary>
        public delegate int mmioProc([MarshalAs(UnmanagedType.LPStr)]StringBuilder lpmmioinfo, UInt32 uMsg, Int32 lParam1, Int32 lParam2);


        /// <summary>
        /// Zero in the open flags requests read-only access.
        /// </summary>
        public const UInt32 MMIO_READ = 0;

        /// <summary>
        /// Passed to mmioDescend so it searches for a RIFF chunk whose form type equals fccType.
        /// </summary>
        public const UInt32 MMIO_FINDRIFF=32;
        /// <summary>
        /// Passed to mmioDescend so it searches for a chunk whose id equals ckid.
        /// </summary>
        public const UInt32 MMIO_FINDCHUNK=16;

        [DllImport("winmm.dll")]
        public static extern IntPtr mmioOpen(StringBuilder szFilename, out mmioInfo lpmmioinfo, UInt32 dwOpenFlags);

        /// <summary>
        /// Overload that takes the info record as a raw pointer, so IntPtr.Zero can be passed when
        /// no info record is wanted.
        /// </summary>
        [DllImport("winmm.dll")]
        public static extern IntPtr mmioOpen(StringBuilder szFilename, IntPtr lpmmioinfo, UInt32 dwOpenFlags);

        [DllImport("winmm.dll")]
        public static extern UInt32 mmioDescend(
    IntPtr hmmio,
    out mmckInfo lpck,
    out mmckInfo lpckParent,
    UInt32 wFlags
);
        /// <summary>
        /// Overload for descending with no parent chunk, by passing IntPtr.Zero as the parent.
        /// </summary>
        [DllImport("winmm.dll")]
        public static extern UInt32 mmioDescend(
  IntPtr hmmio,
  out mmckInfo lpck,
  IntPtr lpckParent,
  UInt32 wFlags
);
        /// <summary>
        /// Reads up to cch bytes into pch and returns the count read, so cch must not exceed the
        /// array length.
        /// </summary>
        [DllImport("winmm.dll")]
        public static extern int mmioRead(
  IntPtr hmmio,
  [MarshalAs(UnmanagedType.LPArray)]byte[] pch,
  int cch);
        
        [DllImport("winmm.dll")]
         public static extern UInt32 mmioClose(
            IntPtr hmmio,
            UInt32 wFlags);

         /// <summary>
         /// Packs the first character into the lowest byte, e.g. 'R','I','F','F' (0x52, 0x49, 0x46,
         /// 0x46) gives 0x46464952.
         /// </summary>
         public static UInt32 mmioFOURCC(byte ch0, byte ch1, byte ch2, byte ch3)
         {
             return ((UInt32)ch0 | ((UInt32)ch1<<8) |
                 ((UInt32)ch2 << 16) | ((UInt32)ch3 << 24));
         }

         public static UInt32 mmioFOURCC(char ch0, char ch1, char ch2, char ch3)
         {
             // Each cast to byte keeps only the low 8 bits, so characters above 255 lose their
             // high bits.
             return mmioFOURCC((byte)ch0, (byte)ch1, (byte)ch2, (byte)ch3);
         }
    }

}
