/*
 * Binds the system OpenAL library through P/Invoke, opens a device at startup, loads WAVE data
 * into OpenAL buffers and plays them as positioned effects on a small reused pool of sources. The
 * OpenAL constructor sets a shared availability flag; buffer loading, listener calls and effect
 * playback test it, so without a device or library they do nothing. The OpenAL object must be made
 * before buffers are loaded, or those buffers get no OpenAL name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Sytavia.MathStuff;
using Sytavia.MMIO;

namespace Sytavia.OAL
{
    /// <summary>
    /// The system OpenAL (libopenal.so.1, OpenAL Soft): the calls the sound system makes.
    /// </summary>
    public static class OpenALLibrary
    {
        private const string LIB = "libopenal.so.1";

        public const int AL_GAIN = 0x100A;
        internal const int AL_PITCH = 0x1003;
        internal const int AL_POSITION = 0x1004;
        internal const int AL_BUFFER = 0x1009;
        internal const int AL_SOURCE_STATE = 0x1010;
        internal const int AL_PLAYING = 0x1012;
        internal const int AL_REFERENCE_DISTANCE = 0x1020;
        internal const int AL_ROLLOFF_FACTOR = 0x1021;
        internal const int AL_FORMAT_MONO8 = 0x1100;
        internal const int AL_FORMAT_MONO16 = 0x1101;
        internal const int AL_FORMAT_STEREO8 = 0x1102;
        internal const int AL_FORMAT_STEREO16 = 0x1103;

        [DllImport(LIB)] internal static extern IntPtr alcOpenDevice(string deviceName);
        [DllImport(LIB)] internal static extern IntPtr alcCreateContext(IntPtr device, IntPtr attributes);
        [DllImport(LIB)] internal static extern bool alcMakeContextCurrent(IntPtr context);
        [DllImport(LIB)] internal static extern void alGenBuffers(int n, out uint buffer);
        [DllImport(LIB)] internal static extern void alBufferData(uint buffer, int format, byte[] data, int size, int frequency);
        [DllImport(LIB)] internal static extern void alGenSources(int n, out uint source);
        [DllImport(LIB)] internal static extern void alSourcei(uint source, int param, int value);
        [DllImport(LIB)] internal static extern void alSourcef(uint source, int param, float value);
        [DllImport(LIB)] internal static extern void alSource3f(uint source, int param, float x, float y, float z);
        [DllImport(LIB)] internal static extern void alSourcePlay(uint source);
        [DllImport(LIB)] internal static extern void alGetSourcei(uint source, int param, out int value);
        [DllImport(LIB, EntryPoint = "alListenerf")] private static extern void alListenerfNative(int param, float value);
        [DllImport(LIB, EntryPoint = "alListener3f")] private static extern void alListener3fNative(int param, float x, float y, float z);

        /// <summary>
        /// Public entry for listener settings that does nothing while available is false, so
        /// callers need not test the flag themselves.
        /// </summary>
        public static void alListenerf(int param, float value)
        {
            if (OpenAL.available)
                alListenerfNative(param, value);
        }

        internal static void alListener3f(int param, float x, float y, float z)
        {
            if (OpenAL.available)
                alListener3fNative(param, x, y, z);
        }
    }

    /// <summary>
    /// Opens the default sound device and makes a context on it current. Where there is no device,
    /// or no OpenAL at all, the program runs silent.
    /// </summary>
    public class OpenAL
    {
        /// <summary>
        /// False until the constructor succeeds; the buffer, listener and playback paths test it
        /// before calling into OpenAL.
        /// </summary>
        internal static bool available;

        public OpenAL()
        {
            try
            {
                // A null name asks for the default device; no device leaves available false.
                IntPtr device = OpenALLibrary.alcOpenDevice(null);
                if (device == IntPtr.Zero)
                    return;
                IntPtr context = OpenALLibrary.alcCreateContext(device, IntPtr.Zero);
                // The && means the context is only made current when it was created; a failure at
                // either step leaves the program silent.
                available = context != IntPtr.Zero && OpenALLibrary.alcMakeContextCurrent(context);
            }
            catch (DllNotFoundException)
            {
                // Only a missing library is caught here; any other exception from the native calls
                // propagates to the caller.
                available = false;
            }
        }
    }

    /// <summary>
    /// A sound buffer read from a RIFF WAVE stream of 8 or 16 bit PCM.
    /// </summary>
    public class OpenALAdvBuffer
    {
        internal uint id;

        public OpenALAdvBuffer(Stream wav)
        {
            BinaryReader r = new BinaryReader(wav);
            if (r.ReadUInt32() != NativeMMIO.mmioFOURCC('R', 'I', 'F', 'F'))
                throw new InvalidDataException("Nem RIFF fájl.");
            // The RIFF size field is read and discarded; the chunk loop finds the end by the data
            // chunk instead.
            r.ReadUInt32();
            if (r.ReadUInt32() != NativeMMIO.mmioFOURCC('W', 'A', 'V', 'E'))
                throw new InvalidDataException("Nem WAVE fájl.");
            // These defaults of mono, 22050 Hz and 16 bit hold if the data chunk comes before any
            // fmt chunk.
            int channels = 1, rate = 22050, bits = 16;
            byte[] data = null;
            // Chunks are read in order until the data chunk; a stream that ends first makes
            // BinaryReader throw EndOfStreamException.
            while (data == null)
            {
                uint chunk = r.ReadUInt32();
                int length = r.ReadInt32();
                if (chunk == NativeMMIO.mmioFOURCC('f', 'm', 't', ' '))
                {
                    byte[] fmt = r.ReadBytes(length);
                    // Offsets follow the WAVE fmt layout: channel count at 2, sample rate at 4,
                    // bits per sample at 14.
                    channels = BitConverter.ToInt16(fmt, 2);
                    rate = BitConverter.ToInt32(fmt, 4);
                    bits = BitConverter.ToInt16(fmt, 14);
                }
                else if (chunk == NativeMMIO.mmioFOURCC('d', 'a', 't', 'a'))
                    data = r.ReadBytes(length);
                else
                    r.ReadBytes(length);
                // RIFF pads odd-length chunks to an even size, so the pad byte is skipped; after
                // the data chunk the loop ends and no padding is read.
                if ((length & 1) == 1 && data == null)
                    r.ReadByte();
            }
            // The stream is still parsed without OpenAL, so format errors surface either way; id
            // then stays 0.
            if (!OpenAL.available)
                return;
            // Any channel count other than 1 is treated as stereo, and any bit depth other than 8
            // as 16.
            int format = channels == 1
                ? (bits == 8 ? OpenALLibrary.AL_FORMAT_MONO8 : OpenALLibrary.AL_FORMAT_MONO16)
                : (bits == 8 ? OpenALLibrary.AL_FORMAT_STEREO8 : OpenALLibrary.AL_FORMAT_STEREO16);
            OpenALLibrary.alGenBuffers(1, out id);
            OpenALLibrary.alBufferData(id, format, data, data.Length, rate);
        }
    }

    /// <summary>
    /// Settings of every source the sound system plays through.
    /// </summary>
    public static class OpenALSource
    {
        /// <summary>
        /// Applied to each source at every play, so a change affects effects started afterwards.
        /// </summary>
        public static float referenceDistance = 1;
        public static float rolloffFactor = 1;
    }

    /// <summary>
    /// Plays sound effects at world positions on a pool of sources.
    /// </summary>
    public static class SFXSystem
    {
        /// <summary>
        /// Milliseconds that must pass between two effects; an effect sooner is dropped.
        /// </summary>
        public static int timeGap;

        private const int MAXSOURCES = 32;
        private static List<uint> sources = new List<uint>();
        /// <summary>
        /// Starts at type initialisation, so with a positive timeGap the effects within timeGap
        /// milliseconds of that moment are dropped too.
        /// </summary>
        private static int lastEffect = Environment.TickCount;
        private static readonly object sync = new object();

        /// <summary>
        /// A null buffer plays nothing. May be called from any thread.
        /// </summary>
        public static void SoundEffect(OpenALAdvBuffer buffer, Vector3D position, float pitch = 1.0f)
        {
            if (buffer == null || !OpenAL.available)
                return;
            lock (sync)
            {
                // A timeGap of 0 or less turns the throttle off; with 50, an effect 30 ms after
                // the last one is dropped.
                if (timeGap > 0 && Environment.TickCount - lastEffect < timeGap)
                    return;
                // Stamped before a source is found, so an effect dropped for a full pool still
                // starts a new gap.
                lastEffect = Environment.TickCount;
                uint source = freeSource();
                if (source == 0)
                    return;
                // Every property is set again on each play because a reused source keeps the
                // settings of its previous effect.
                OpenALLibrary.alSourcei(source, OpenALLibrary.AL_BUFFER, (int)buffer.id);
                OpenALLibrary.alSourcef(source, OpenALLibrary.AL_PITCH, pitch);
                OpenALLibrary.alSourcef(source, OpenALLibrary.AL_REFERENCE_DISTANCE, OpenALSource.referenceDistance);
                OpenALLibrary.alSourcef(source, OpenALLibrary.AL_ROLLOFF_FACTOR, OpenALSource.rolloffFactor);
                OpenALLibrary.alSource3f(source, OpenALLibrary.AL_POSITION, (float)position.x, (float)position.y, (float)position.z);
                OpenALLibrary.alSourcePlay(source);
            }
        }

        /// <summary>
        /// A source that is not playing, a new one while the pool is not full, else 0.
        /// </summary>
        private static uint freeSource()
        {
            // The first source not in the playing state is reused, whether stopped, paused or
            // never started.
            foreach (uint s in sources)
            {
                int state;
                OpenALLibrary.alGetSourcei(s, OpenALLibrary.AL_SOURCE_STATE, out state);
                if (state != OpenALLibrary.AL_PLAYING)
                    return s;
            }
            // Once all 32 pooled sources are playing, 0 tells SoundEffect to drop the effect.
            if (sources.Count >= MAXSOURCES)
                return 0;
            // A new name is generated only while the pool is below the cap, and is kept in the
            // list for reuse.
            uint source;
            OpenALLibrary.alGenSources(1, out source);
            sources.Add(source);
            return source;
        }
    }
}
