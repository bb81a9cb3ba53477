/*
 * Holds one 3D polyline as JSON data: a plain Point vertex list, the closed flag, a Degree code
 * and a polyline type. It reuses the 2D polyline's keys "VS", "S1" and "DE", but each vertex here
 * is a bare Point. PolyType, backed by a private int, has no JsonProperty and is written under its
 * own name.
 */
using CadModelLib.CadModel.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CadModelLib.CadModel.Entity
{
    [Serializable]
    public class CadEntityByPolyline3d : AcDbCurve
    {
        private string type = string.Empty;
        //直线的顶点组
        private List<Point> vertices = new List<Point>();

        //是否是闭合多段线
        private bool shape;

        private int _3DPlineType;

        private Box _GeometricExtents=new Box();

        [JsonProperty("VS")]
        public List<Point> Vertices { get => vertices; set => vertices = value; }
        [JsonProperty("AD")]
        public bool AutoDelete { get; set; }
        [JsonProperty("S1")]
        public bool Shape { get => shape; set => shape = value; }
        [JsonProperty("P")]
        public Point Position { get; set; }
        [JsonProperty("BI")]
        public int BoxId { get; set; }
        [JsonProperty("DE")]
        public int Degree { get; set; }
        [JsonProperty("SO")]
        public long Sort { get; set; }
        [JsonProperty("N1")]
        public Point Normal { get; set; }
        public int PolyType { get => _3DPlineType; set => _3DPlineType = value; }
    }
}
