/*
 * Carries one solid entity as JSON data in two forms: four corner points under "P0" to "P3", and a
 * vertex list, a vertex-normal list and three integer lists. None of these lists is initialized,
 * so each stays null until assigned and, with default null handling, is written as JSON null.
 */
using CadModelLib.CadModel.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CadModelLib.CadModel.Entity
{
    [Serializable]
    public class CadEntityBySolid:AcDbEntity
    {
        private Point _Point0;
        private Point _Point1;
        private Point _Point2;
        private Point _Point3;

        [JsonProperty("P0")]
        public Point Point0 { get => _Point0; set => _Point0 = value; }
        [JsonProperty("P1")]
        public Point Point1 { get => _Point1; set => _Point1 = value; }
        [JsonProperty("P2")]
        public Point Point2 { get => _Point2; set => _Point2 = value; }
        [JsonProperty("P3")]
        public Point Point3 { get => _Point3; set => _Point3 = value; }
        [JsonProperty("SO")]
        public long Sort { get; set; }
        //实体法线描述
        [JsonProperty("N1")]
        public Point Normal { get; set; }
        public string BoundaryData { get; set; }
        [JsonProperty("V")]
        public List< Point> Vertices { get; set; }
        [JsonProperty("VN")]
        public List<Point > VerticesNormal { get; set; }

        /// <summary>
        /// Farray, Farray_v and Farray_vn have no JsonProperty attribute, so they are written under
        /// these names.
        /// </summary>
        public List<int> Farray { get; set; }

        public List<int> Farray_v { get; set; }
        public List<int> Farray_vn { get; set; }
    }
}
