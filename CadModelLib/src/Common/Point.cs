/*
 * Value-type 3D coordinate with exact, component-wise equality and a matching hash, so equal
 * points behave as one key in dictionaries and sets. Several constructors round each coordinate to
 * a given number of decimals. This lets points built from slightly different doubles compare
 * equal.
 */
using System;
using Newtonsoft.Json;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace CadModelLib.CadModel.Common
{
    [Serializable]
    public struct Point
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point(double x, double y,double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        public Point(double _x, double _y)
        {
            X = _x;
            Y = _y;
            Z = 0;
        }

        /// <summary>
        /// Uses 0 decimals, so coordinates round to whole numbers: {1.5, 2.4} gives (2, 2, 0).
        /// </summary>
        public Point(double[] xyz) : this(xyz, 0) { }
        /// <summary>
        /// decimals is the number of decimal places, and Math.Round throws outside 0 to 15. Midpoints
        /// round away from zero, so 2.5 gives 3 and -2.5 gives -3.
        /// </summary>
        public Point(double[] xyz, int decimals)
        {
            // Fewer than two values throws ArgumentException. Z is read only when the array has
            // exactly three elements, so a four-element array gets Z 0.
            if (xyz.Length < 2)
            {
                throw new ArgumentException("Array must have at least 2 elements.");
            }

            X = Math.Round(xyz[0], decimals, MidpointRounding.AwayFromZero);
            Y = Math.Round(xyz[1], decimals, MidpointRounding.AwayFromZero);
            
            // 如果有Z坐标，保存它
            if (xyz.Length == 3)
            {
                Z = Math.Round(xyz[2], decimals, MidpointRounding.AwayFromZero);
            }
            else
            {
                Z = 0;
            }
            // Infinite values become 0 after rounding; NaN passes through unchanged.
            if (double.IsInfinity(X)) X = 0;
            if (double.IsInfinity(Y)) Y = 0;
            if (double.IsInfinity(Z)) Z = 0;

        }

        /// <summary>
        /// Rounds the same way as the array form but does not replace infinities with 0.
        /// </summary>
        public Point(double x, double y,double z, int decimals)
        {
            X = Math.Round(x, decimals, MidpointRounding.AwayFromZero);
            Y = Math.Round(y, decimals, MidpointRounding.AwayFromZero);
            Z = Math.Round(z, decimals, MidpointRounding.AwayFromZero);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Point)) return false;
            Point p2 = (Point)obj;
            // Compares the doubles exactly, with no tolerance, so (1, 2, 0) and (1.0000001, 2, 0)
            // are different points.
            return X == p2.X && Y == p2.Y && Z == p2.Z;
        }


        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + X.GetHashCode();
                hash = hash * 23 + Y.GetHashCode();
                hash = hash * 23 + Z.GetHashCode();
                return hash;
            }
        }

        public static bool operator ==(Point a, Point b) => a.Equals(b);
        public static bool operator !=(Point a, Point b) => !a.Equals(b);

    }

}
