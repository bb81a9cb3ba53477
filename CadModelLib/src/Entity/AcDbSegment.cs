/*
 * Describes one segment of a path and stands outside the entity hierarchy, since it has no base
 * class. It holds start, end and center points, a bulge, start and end widths, a vertex list and a
 * normal. Everything except Type serializes under short keys (SP, EP, CP, B, SW, EW, PS, N). Type
 * is JsonIgnore, so a segment read from JSON comes back with Type null.
 */
using System;
using System.Collections.Generic;

namespace CadModelLib.CadModel.Entity
{
    public class AcDbSegment
    {
        #region Private Variables
        private string type;
        /// <summary>
        /// The point fields have no initializer and stay null until set; only points gets a default
        /// instance.
        /// </summary>
        private CadModelLib.CadModel.Common.Point startPoint;
        private CadModelLib.CadModel.Common.Point endPoint;
        private CadModelLib.CadModel.Common.Point centerPoint;
        private double bulge;
        private double startWidth;
        private double endWidth;
        /// <summary>
        /// Starts as an empty list, so Points is non-null on a new segment and callers can add to
        /// it straight away; assigning null through the setter removes that guarantee.
        /// </summary>
        private List<Common.Point> points = new List<Common.Point>();
        private Common.Point _Normal;
        #endregion

        #region 
        /// <summary>
        /// 类型
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Type { get => type; set => type = value; }

        /// <summary>
        /// 起点
        /// </summary>

        [Newtonsoft.Json.JsonProperty("SP")]
        public Common.Point StartPoint { get => startPoint; set => startPoint = value; }
        /// <summary>
        /// 终点
        /// </summary>

        [Newtonsoft.Json.JsonProperty("EP")]
        public Common.Point EndPoint { get => endPoint; set => endPoint = value; }
        /// <summary>
        /// 凸度
        /// </summary>

        [Newtonsoft.Json.JsonProperty("B")]
        public double Bulge { get => bulge; set => bulge = value; }
        /// <summary>
        /// 开始宽度
        /// </summary>

        [Newtonsoft.Json.JsonProperty("SW")]
        public double StartWidth { get => startWidth; set => startWidth = value; }

        /// <summary>
        /// 结束宽度
        /// </summary>

        [Newtonsoft.Json.JsonProperty("EW")]
        public double EndWidth { get => endWidth; set => endWidth = value; }

        /// <summary>
        /// 顶点集合
        /// </summary>

        [Newtonsoft.Json.JsonProperty("PS")]
        public List<Common.Point> Points { get => points; set => points = value; }

        /// <summary>
        /// 法向量
        /// </summary>

        [Newtonsoft.Json.JsonProperty("N")]
        public Common.Point Normal { get => _Normal; set => _Normal = value; }
        /// <summary>
        /// 中心点
        /// </summary>

        [Newtonsoft.Json.JsonProperty("CP")]
        public Common.Point CenterPoint { get => centerPoint; set => centerPoint = value; }
        #endregion
    }
}
