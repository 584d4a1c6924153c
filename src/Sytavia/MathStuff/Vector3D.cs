namespace Sytavia.MathStuff
{
    /// <summary>
    /// A double vector for drawing and sound; assigned by value.
    /// </summary>
    public struct Vector3D
    {
        public double x;
        public double y;
        public double z;

        public Vector3D(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3D operator +(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3D operator -(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3D operator *(Vector3D a, double s)
        {
            return new Vector3D(a.x * s, a.y * s, a.z * s);
        }

        public static Vector3D operator /(Vector3D a, double s)
        {
            return new Vector3D(a.x / s, a.y / s, a.z / s);
        }

        /// <summary>
        /// Turns the vector in the x-y plane: x' = x cos φ - y sin φ, y' = x sin φ + y cos φ.
        /// </summary>
        public void Rotate2D(double phi)
        {
            double c = System.Math.Cos(phi);
            double s = System.Math.Sin(phi);
            double nx = x * c - y * s;
            y = x * s + y * c;
            x = nx;
        }

        /// <summary>
        /// Scales to unit length; the zero vector stays as it is.
        /// </summary>
        public void normalize()
        {
            double l = System.Math.Sqrt(x * x + y * y + z * z);
            if (l == 0)
                return;
            x /= l;
            y /= l;
            z /= l;
        }
    }
}
