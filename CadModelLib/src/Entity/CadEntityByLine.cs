/*
 * Holds one line made of plain points as JSON data: the ordered vertex list under "VS", the closed
 * flag under "S1", and placement, index, sort and normal values. Vertices starts as an empty list,
 * so a fresh instance writes "VS" as an empty array rather than null.
 */
using System;
using System.Collections.Generic;
using CadModelLib.CadModel.Common;
using Newtonsoft.Json;

namespace CadModelLib.CadModel.Entity
{
    [Serializable]
    public class CadEntityByLine : AcDbCurve
    {
        //直线的顶点组
        private List<Point> vertices = new List<Point>();

        //是否是闭合多段线
        private bool shape;

        private Box _GeometricExtents=new Box();

        [JsonProperty("VS")]
        public List<Point> Vertices { get => vertices; set => vertices = value; }

        [JsonProperty("S1")]
        public bool Shape { get => shape; set => shape = value; }

        [JsonProperty("P")]
        public Point Position { get; set; }

        [JsonProperty("BI")]
        public int BoxId { get; set; }

        [JsonProperty("SO")]
        public long Sort { get; set; }

        //实体法线描述
        [JsonProperty("N1")]
        public Point Normal { get; set; }
    }
}
