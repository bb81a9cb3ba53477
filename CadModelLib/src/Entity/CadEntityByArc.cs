/*
 * Holds one circular arc as JSON data through Newtonsoft.Json: centre, radius, start and end
 * angles, plus placement, search index, sort order and normal, each under a short key such as "C"
 * or "RD". The class computes nothing, so nothing here keeps AngleLength, the angles and the
 * radius consistent with one another.
 */
using System;
using CadModelLib.CadModel.Common;
using Newtonsoft.Json;

namespace CadModelLib.CadModel.Entity
{
    [Serializable]
    public class CadEntityByArc : AcDbCurve
    {
        /// <summary>
        /// Backs AngleLength, whose JsonIgnore overrides its "AL" name under Newtonsoft's default
        /// opt-out handling, so the span is never written or read.
        /// </summary>
        private double angleLength;
        private Point center;
        private double endAngle;
        private double radius;
        private double startAngle;

        /// <summary>
        /// angle length of arc
        /// </summary>
        [JsonProperty("AL"), JsonIgnore]
        public double AngleLength { get => angleLength; set => angleLength = value; }

        /// <summary>
        ///center of the arc
        /// </summary>
        [JsonProperty("C")]
        public Point Center { get => center; set => center = value; }

        /// <summary>
        /// end angle of arc
        /// </summary>
        [JsonProperty("EA")]
        public double EndAngle { get => endAngle; set => endAngle = value; }

        /// <summary>
        ///  radius of arc 
        /// </summary>
        [JsonProperty("RD")]
        public double Radius { get => radius; set => radius = value; }

        /// <summary>
        /// start angle of arc 
        /// </summary>
        [JsonProperty("SA")]
        public double StartAngle { get => startAngle; set => startAngle = value; }

        private Box _GeometricExtents=new Box();
        /// <summary>
        /// AutoDelete is dropped the same way, so arcs carry no "AD" key.
        /// </summary>
        [JsonProperty("AD"),JsonIgnore]
        public bool AutoDelete { get; set; }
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
