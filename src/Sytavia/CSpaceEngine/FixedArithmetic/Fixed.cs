using System;

namespace Sytavia.CSpaceEngine.FixedArithmetic
{
    /// <summary>
    /// Fixed point number over a 64 bit integer with 16 fractional bits, the one number type of the
    /// simulation: every peer gets the same result from the same operations, which double does not
    /// promise.
    /// </summary>
    public struct Fixed : IFormattable
    {
        private const int SHIFT = 16;
        private const long ONE_RAW = 1L << SHIFT;

        internal long raw;

        public static readonly Fixed ZERO = new Fixed(0);
        public static readonly Fixed ONE = new Fixed(1);
        public static readonly Fixed PI = fromRaw(205887);
        public static readonly Fixed PI2 = fromRaw(411775);

        /// <summary>
        /// The whole number n, not a raw bit pattern.
        /// </summary>
        public Fixed(long n)
        {
            raw = n << SHIFT;
        }

        internal static Fixed fromRaw(long r)
        {
            Fixed f;
            f.raw = r;
            return f;
        }

        public static Fixed FromLong(long n)
        {
            return new Fixed(n);
        }

        public static Fixed FromDouble(double d)
        {
            return fromRaw((long)System.Math.Round(d * ONE_RAW));
        }

        public static implicit operator Fixed(int n)
        {
            return new Fixed(n);
        }

        public static implicit operator Fixed(long n)
        {
            return new Fixed(n);
        }

        public static implicit operator Fixed(double d)
        {
            return FromDouble(d);
        }

        public static implicit operator double(Fixed f)
        {
            return (double)f.raw / ONE_RAW;
        }

        public static Fixed operator +(Fixed a, Fixed b)
        {
            return fromRaw(a.raw + b.raw);
        }

        public static Fixed operator -(Fixed a, Fixed b)
        {
            return fromRaw(a.raw - b.raw);
        }

        public static Fixed operator -(Fixed a)
        {
            return fromRaw(-a.raw);
        }

        /// <summary>
        /// a's raw value is split in two, so the product only overflows where the result does.
        /// </summary>
        public static Fixed operator *(Fixed a, Fixed b)
        {
            long high = a.raw >> SHIFT;
            long low = a.raw & (ONE_RAW - 1);
            return fromRaw(high * b.raw + ((low * b.raw) >> SHIFT));
        }

        public static Fixed operator /(Fixed a, Fixed b)
        {
            long q = a.raw / b.raw;
            long r = a.raw % b.raw;
            return fromRaw((q << SHIFT) + (r << SHIFT) / b.raw);
        }

        /// <summary>
        /// Screen maths mixing a double with a Fixed stays in double.
        /// </summary>
        public static double operator *(double a, Fixed b)
        {
            return a * (double)b;
        }

        public static double operator /(double a, Fixed b)
        {
            return a / (double)b;
        }

        public static bool operator <(Fixed a, Fixed b)
        {
            return a.raw < b.raw;
        }

        public static bool operator >(Fixed a, Fixed b)
        {
            return a.raw > b.raw;
        }

        public static bool operator <=(Fixed a, Fixed b)
        {
            return a.raw <= b.raw;
        }

        public static bool operator >=(Fixed a, Fixed b)
        {
            return a.raw >= b.raw;
        }

        public static bool operator ==(Fixed a, Fixed b)
        {
            return a.raw == b.raw;
        }

        public static bool operator !=(Fixed a, Fixed b)
        {
            return a.raw != b.raw;
        }

        public override bool Equals(object obj)
        {
            return obj is Fixed && ((Fixed)obj).raw == raw;
        }

        public override int GetHashCode()
        {
            return raw.GetHashCode();
        }

        /// <summary>
        /// Integer square root of the raw value shifted up once more, bit by bit; a negative number
        /// gives zero.
        /// </summary>
        public static Fixed sqrt(Fixed f)
        {
            if (f.raw <= 0)
                return ZERO;
            bool big = f.raw >= (1L << 47);
            ulong v = big ? (ulong)f.raw : (ulong)f.raw << SHIFT;
            ulong result = 0;
            ulong bit = 1UL << 62;
            while (bit > v)
                bit >>= 2;
            while (bit != 0)
            {
                if (v >= result + bit)
                {
                    v -= result + bit;
                    result = (result >> 1) + bit;
                }
                else
                    result >>= 1;
                bit >>= 2;
            }
            return fromRaw(big ? (long)result << (SHIFT / 2) : (long)result);
        }

        /// <summary>
        /// Nearest whole number, halves rounded up.
        /// </summary>
        public static long round(Fixed f)
        {
            return (f.raw + ONE_RAW / 2) >> SHIFT;
        }

        internal static Fixed abs(Fixed f)
        {
            return f.raw < 0 ? -f : f;
        }

        internal static Fixed sin(Fixed x)
        {
            x = normalizeAngle(x);
            Fixed halfPi = PI / 2;
            if (x > halfPi)
                x = PI - x;
            else if (x < -halfPi)
                x = -PI - x;
            Fixed x2 = x * x;
            Fixed term = x;
            Fixed sum = x;
            for (int i = 1; i < 7; i++)
            {
                term = -term * x2 / ((2 * i) * (2 * i + 1));
                sum += term;
            }
            return sum;
        }

        internal static Fixed cos(Fixed x)
        {
            return sin(x + PI / 2);
        }

        /// <summary>
        /// Brings an angle into -π..π.
        /// </summary>
        internal static Fixed normalizeAngle(Fixed a)
        {
            while (a > PI)
                a -= PI2;
            while (a < -PI)
                a += PI2;
            return a;
        }

        /// <summary>
        /// Series of the arc tangent after one halving step (atan z = 2 atan(z / (1 + sqrt(1 + z²))),
        /// so the series converges for |z| at most 1.
        /// </summary>
        private static Fixed atan(Fixed z)
        {
            Fixed h = z / (ONE + sqrt(ONE + z * z));
            Fixed h2 = h * h;
            Fixed term = h;
            Fixed sum = h;
            for (int i = 1; i < 12; i++)
            {
                term = -term * h2;
                sum += term / (2 * i + 1);
            }
            return sum * 2;
        }

        internal static Fixed atan2(Fixed y, Fixed x)
        {
            if (x.raw == 0 && y.raw == 0)
                return ZERO;
            if (abs(y) <= abs(x))
            {
                Fixed a = atan(y / x);
                if (x.raw < 0)
                    a += y.raw >= 0 ? PI : -PI;
                return a;
            }
            return (y.raw > 0 ? PI / 2 : -PI / 2) - atan(x / y);
        }

        public override string ToString()
        {
            return ToString(null, null);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            return ((double)this).ToString(format == null ? "0.###" : format, formatProvider);
        }
    }
}
