using System;
using System.IO;
using Sytavia.MathStuff;

namespace Sytavia.OAL
{
    public class OpenAL
    {
        public OpenAL() { throw new NotImplementedException(); }
    }

    public static class OpenALLibrary
    {
        public const int AL_GAIN = 0x100A;
        public static void alListenerf(int param, float value) { throw new NotImplementedException(); }
    }

    public class OpenALAdvBuffer
    {
        public OpenALAdvBuffer(Stream wav) { throw new NotImplementedException(); }
    }

    public static class OpenALSource
    {
        public static float referenceDistance;
        public static float rolloffFactor;
    }

    public static class SFXSystem
    {
        public static int timeGap;
        public static void SoundEffect(OpenALAdvBuffer buffer, Vector3D position, float pitch = 1.0f) { throw new NotImplementedException(); }
    }
}
