/*
 * Three Fixed coordinates with componentwise addition, subtraction and scaling, plus conversions
 * to and from Vector3D for code outside the simulation.
 */
using Sytavia.MathStuff;

namespace Sytavia.CSpaceEngine.FixedArithmetic
{
    /// <summary>
    /// A position or direction of the simulation, in Fixed.
    /// </summary>
    public struct VectorFixed
    {
        public Fixed x;
        public Fixed y;
        public Fixed z;

        /// <summary>
        /// NULL and Null are one zero vector under two names.
        /// </summary>
        public static readonly VectorFixed NULL = new VectorFixed(Fixed.ZERO, Fixed.ZERO, Fixed.ZERO);
        public static readonly VectorFixed Null = NULL;

        public VectorFixed(Fixed x, Fixed y, Fixed z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Going to Vector3D needs no cast, while coming back from it must be written out as one.
        /// </summary>
        public static implicit operator Vector3D(VectorFixed v)
        {
            return new Vector3D(v.x, v.y, v.z);
        }

        public static explicit operator VectorFixed(Vector3D v)
        {
            return new VectorFixed(v.x, v.y, v.z);
        }

        public static VectorFixed operator +(VectorFixed a, VectorFixed b)
        {
            return new VectorFixed(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static VectorFixed operator -(VectorFixed a, VectorFixed b)
        {
            return new VectorFixed(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static VectorFixed operator *(VectorFixed a, Fixed s)
        {
            return new VectorFixed(a.x * s, a.y * s, a.z * s);
        }

        /// <summary>
        /// Length in the plane; z is not part of the simulation.
        /// </summary>
        public Fixed length()
        {
            // For (3, 4) the squares add to 25, and Fixed.sqrt, which shifts the raw value up 16
            // more bits before its integer root, returns exactly 5.
            return Fixed.sqrt(x * x + y * y);
        }
    }
}
