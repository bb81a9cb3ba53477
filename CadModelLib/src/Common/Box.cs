/*
 * Axis-aligned bounding box built from Min and Max points. Each constructor works out Center,
 * Length, Width and Height once and stores them. Length is the X extent, Height is the Y extent
 * and Width is the Z extent. Center takes the X and Y midpoints and always has Z 0. These values
 * are not recomputed, so assigning Min or Max later leaves them unchanged.
 */
using System;
using Newtonsoft.Json;

namespace CadModelLib.CadModel.Common
{
    [Serializable]
    public class Box
    {
        Point min;
        Point max;
        Point center;
        double length;
        double width;
        double height;

        /// <summary>
        /// Min and Max are the same point, so Length, Width and Height are 0 and Center is (1, -1,
        /// 0).
        /// </summary>
        public Box()
        {
            Max = new Point(1, -1, 0);
            Min = new Point(1, -1, 0);
            Center = new Point(this.min.X + (this.max.X - this.min.X) / 2, this.min.Y + (this.max.Y - this.min.Y) / 2, 0);
            this.length = this.max.X - this.min.X;
            this.width = this.max.Z - this.min.Z;
            this.height = this.max.Y - this.min.Y;
        }
        public Box(Point min, Point max)
        {
            Max = max;
            Min = min;
            Center = new Point(this.min.X + (this.max.X - this.min.X) / 2, this.min.Y + (this.max.Y - this.min.Y) / 2, 0);
            this.length = this.max.X - this.min.X;
            this.width = this.max.Z - this.min.Z;
            this.height = this.max.Y - this.min.Y;
        }
        /// <summary>
        /// Both corners get Z 0, so Width is always 0 here; for example, (0, 0, 4, 2) gives Length
        /// 4, Height 2 and Center (2, 1, 0).
        /// </summary>
        public Box(double minx, double miny,double maxx, double maxy)
        {
            Max = new Point(maxx, maxy);
            Min = new Point(minx, miny);
            Center = new Point(this.min.X + (this.max.X - this.min.X) / 2, this.min.Y + (this.max.Y - this.min.Y) / 2, 0);
            length = this.max.X - this.min.X;
            width = this.max.Z - this.min.Z;
            height = this.max.Y - this.min.Y;
        }
        public Box(double minx, double miny, double minz, double maxx, double maxy,double maxz)
        {
            Max = new Point(maxx, maxy, maxz);
            Min = new Point(minx, miny, minz);
            Center= new Point(this.min.X + (this.max.X - this.min.X) / 2, this.min.Y + (this.max.Y - this.min.Y) / 2, 0);
            length = this.max.X - this.min.X;
            width = this.max.Z - this.min.Z;
            height = this.max.Y - this.min.Y;
        }

        [JsonProperty("Min")]
        public Point Min { get => min; set => min = value; }
        [JsonProperty("Max")]
        public Point Max { get => max; set => max = value; }
        [JsonProperty("Center"), JsonIgnore]
        public Point Center { get => center; set => center = value; }
        public double Length { get => length; set => length = value; }
        public double Width { get => width; set => width = value; }
        public double Height { get => height; set => height = value; }

        /// <summary>
        /// Tests overlap in X and Y only; Z is ignored. The comparisons are strict, so boxes that
        /// only touch count as intersecting: this.max.X of 5 against other.min.X of 5 returns true.
        /// A null box returns false.
        /// </summary>
        public bool IntersectsWith(Box other)
        {
            if (other == null) return false;

            // 只要X和Y没有分开，就重叠
            if (this.max.X < other.min.X || this.min.X > other.max.X ||
                this.max.Y < other.min.Y || this.min.Y > other.max.Y)
                return false;

            return true; // 有重叠
        }


    }
}
