using System;

namespace Sytavia.MathStuff
{
    /// <summary>
    /// Random numbers for looks and sounds only; the simulation draws from DeterministicRandom.
    /// </summary>
    public static class StaticRandom
    {
        public static Random rnd = new Random();
    }
}
