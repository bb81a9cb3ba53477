/*
 * Holds the curve data layered on top of the shared entity fields: area, closed and periodic
 * flags, start and end parameters, and start and end points. In JSON the points use the short keys
 * SP and EP and Closed uses CL, while Area and IsPeriodic keep their own names.
 */
using System;

namespace CadModelLib.CadModel.Entity
{
    public class AcDbCurve : AcDbEntity
    {
        #region Private Variables
        /// <summary>
        /// new double() and new Boolean() are just 0 and false, so a new curve reads as open and
        /// non-periodic, with zero area and parameters.
        /// </summary>
        private double _Area = new double();
        private Boolean _Closed = new Boolean();
        /// <summary>
        /// EndParam carries both JsonProperty("EP") and JsonIgnore, and the ignore takes
        /// precedence, so only EndPoint fills the EP key.
        /// </summary>
        private double _EndParam = new double();
        /// <summary>
        /// Neither point field has an initializer, so EndPoint and StartPoint stay null until
        /// assigned.
        /// </summary>
        private CadModelLib.CadModel.Common.Point _EndPoint;
        private Boolean _IsPeriodic = new Boolean();
        /// <summary>
        /// StartParam follows the same pattern: it is ignored, leaving the SP key to StartPoint.
        /// </summary>
        private double _StartParam = new double();
        private CadModelLib.CadModel.Common.Point _StartPoint;
        #endregion
        #region Properties
        /// <summary>
        /// 区域
        /// </summary>
        public double Area { get => _Area; set => _Area = value; }
        /// <summary>
        /// 是否闭合
        /// </summary>
        [Newtonsoft.Json.JsonProperty("CL")]
        public Boolean Closed { get => _Closed; set => _Closed = value; }
        /// <summary>
        /// 终点参数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("EP")]
        [Newtonsoft.Json.JsonIgnore]
        public double EndParam { get => _EndParam; set => _EndParam = value; }
        /// <summary>
        /// 终点
        /// </summary>
        [Newtonsoft.Json.JsonProperty("EP")]
        public Common.Point EndPoint { get => _EndPoint; set => _EndPoint = value; }
        /// <summary>
        /// 是否封闭
        /// </summary>
        public Boolean IsPeriodic { get => _IsPeriodic; set => _IsPeriodic = value; }
        /// <summary>
        /// 起点参数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("SP")]
        [Newtonsoft.Json.JsonIgnore]
        public double StartParam { get => _StartParam; set => _StartParam = value; }

        /// <summary>
        /// 起点
        /// </summary>
        [Newtonsoft.Json.JsonProperty("SP")]
        public Common.Point StartPoint { get => _StartPoint; set => _StartPoint = value; }
        #endregion
    }
}
