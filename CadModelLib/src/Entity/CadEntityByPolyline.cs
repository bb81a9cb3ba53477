/*
 * Holds one 2D polyline as JSON data whose vertices are AcDbSegment entries rather than plain
 * points, with the closed flag, a Degree code, elevation and placement values. Vertices starts
 * empty, so a new instance writes "VS" as an empty array; Elevation has no JsonProperty and is
 * written under its own name.
 */
using System;
using System.Collections.Generic;
using CadModelLib.CadModel.Common;
using Newtonsoft.Json;

namespace CadModelLib.CadModel.Entity
{
    /// <summary>
    /// 若有凸度的弧线，类型为2
    /// </summary>
    [Serializable]
    public class CadEntityByPolyline : AcDbCurve
    {
        private string type = string.Empty;
        //直线的顶点组
        private List<AcDbSegment> vertices = new List<AcDbSegment>();

        //是否是闭合多段线
        private bool shape;

        private Box _GeometricExtents=new Box();

        [JsonProperty("VS")]
        public List<AcDbSegment> Vertices { get => vertices; set => vertices = value; }
        [JsonProperty("AD")]
        public bool AutoDelete { get; set; }
        [JsonProperty("S1")]
        public bool Shape { get => shape; set => shape = value; }

        [JsonProperty("P")]
        public Point Position { get; set; }

        [JsonProperty("BI")]
        public int BoxId { get; set; }
        //若有凸度的弧线，类型为2
        [JsonProperty("DE")]
        public int Degree { get; set; }

        [JsonProperty("SO")]
        public long Sort { get; set; }

        //实体法线描述
        [JsonProperty("N1")]
        public Point Normal { get; set; }

        public double Elevation { get; set; }
    }
}
