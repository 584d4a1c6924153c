using Sytavia.CSpaceEngine.FixedArithmetic;

namespace Sytavia.CSpaceEngine
{
    /// <summary>
    /// Marsaglia's multiply-with-carry generator. There is one stream, and every draw advances it,
    /// so every peer that seeds it alike and draws in the same order builds the same world.
    /// </summary>
    public static class DeterministicRandom
    {
        public static uint m_w = 521288629;
        public static uint m_z = 362436069;

        public static void setSeed(uint seed1, uint seed2)
        {
            m_w = seed1;
            m_z = seed2;
        }

        private static uint nextUint()
        {
            m_z = 36969 * (m_z & 65535) + (m_z >> 16);
            m_w = 18000 * (m_w & 65535) + (m_w >> 16);
            return (m_z << 16) + m_w;
        }

        /// <summary>
        /// Uniform in [0,1): the top 16 bits of a draw are the fraction.
        /// </summary>
        public static Fixed nextFixed()
        {
            return Fixed.fromRaw(nextUint() >> 16);
        }

        /// <summary>
        /// Uniform in [min,max).
        /// </summary>
        public static Fixed nextFixed(int min, int max)
        {
            return nextFixed() * (max - min) + min;
        }
    }
}
