/*
 * Holds AcDbSegment items and Point vertices; Newtonsoft serializes them under the short keys "AS"
 * and "AP". Both lists start empty.
 */
using CadModelLib.CadModel.Common;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CadModelLib.CadModel.Entity
{
    public class PolylinePoints
    {
        [JsonProperty("AS")]
        public List<AcDbSegment> AcDbSegment
        {
            get => _AcDbSegment; set => _AcDbSegment = value;
        }
        [JsonProperty("AP")]
        public List<Point> AcDbPoints
        {
            get => points; set => points = value;
        }
        private List<AcDbSegment> _AcDbSegment = new List<AcDbSegment>();

        private List<Point> points = new List<Point>();
    }
}
