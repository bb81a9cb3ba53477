/*
 * Holds one spline as JSON data: its degree, control points under "VS", knot values under "KN",
 * plus placement, normal and sort. Vertices starts as an empty list while Knots stays null until
 * assigned, and nothing checks that the knot count fits the degree and point count.
 */
using System.Collections.Generic;
using CadModelLib.CadModel.Common;
using Newtonsoft.Json;

namespace CadModelLib.CadModel.Entity
{
    public class CadEntityBySpline : AcDbCurve
    {
        //实体法线描述
        [JsonProperty("N1")]
        public Point Normal { get; set; }

        //样条曲线的次数
        [JsonProperty("DE")]
        public int Degree { get; set; }

        [JsonProperty("SO")]
        public long Sort { get; set; }

        /// <summary>
        /// 7.样条线的控制点，是一三维坐标点的数组
        /// </summary>
        [JsonProperty("VS")]
        public List<Point> Vertices
        {

            get { return vertices; }
            set { vertices = value; }
        }

        private List<Point> vertices = new List<Point>();

        [JsonProperty("P")]
        public Point Position { get; set; }

        /// <summary>
        /// 8.存储样条曲线方程节点的数组。
        /// </summary>
        [JsonProperty("KN")]
        public double[] Knots { get; set; }
    }
}
