/*
 * Adds the display attributes shared by drawable entities to the identity fields inherited from
 * AcDbObject: layer name, color and line type indices, line weight and scale, a type tag, an
 * external element id and a texture number. These serialize under short keys (L, C2, T, LT, LW,
 * LTS, RVT, TT). The geometric extents, the visibility flag and the geometric error all carry
 * JsonIgnore, so they exist only in memory despite their assigned key names.
 */
using System;

namespace CadModelLib.CadModel.Entity
{
    public class AcDbEntity : AcDbObject
    {

        #region Private Variables
        /// <summary>
        /// Backs Layer, which is written under L; it is null until assigned.
        /// </summary>
        private string layer; //图层名称
        private int color; //颜色索引
        private int lineType; //线型索引
        private double lineWeight; //线宽
        private double linetypeScale; //线型比例
        /// <summary>
        /// Starts as a new Box rather than null, so GeometricExtents can be read on a new entity
        /// without a null check; it is still never serialized.
        /// </summary>
        private Common.Box _GeometricExtents = new Common.Box();
        /// <summary>
        /// Defaults to false, and because Visible is JsonIgnore, any value it holds is lost in a
        /// JSON round trip.
        /// </summary>
        private bool _Visible = new bool();
        private int texture;
        #endregion
        #region Properties
        /// <summary>
        /// 图层名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("L")]
        public string Layer { get => layer; set => layer = value; }

        /// <summary>
        /// 颜色索引
        /// </summary>

        [Newtonsoft.Json.JsonProperty("C2")]
        public int Color { get => color; set => color = value; }
        /// <summary>
        /// 图元类型
        /// </summary>
        [Newtonsoft.Json.JsonProperty("T")]
        public string Type { set; get; }
        /// <summary>
        /// 线型索引
        /// </summary>

        [Newtonsoft.Json.JsonProperty("LT")]
        public int LineType { get => lineType; set => lineType = value; }
        /// <summary>
        /// 线宽
        /// </summary>

        [Newtonsoft.Json.JsonProperty("LW")]
        public double LineWeight { get => lineWeight; set => lineWeight = value; }
        /// <summary>
        /// 线形比例
        /// </summary>

        [Newtonsoft.Json.JsonProperty("LTS")]
        public double LinetypeScale { get => linetypeScale; set => linetypeScale = value; }



       
        /// <summary>
        /// revite构建的原件唯一值handle值
        /// </summary>

        [Newtonsoft.Json.JsonProperty("RVT")]
        public string REVITID { set; get; }

        /// <summary>
        /// 几何边界
        /// </summary>

        [Newtonsoft.Json.JsonProperty("G2")]
        [Newtonsoft.Json.JsonIgnore]
        public Common.Box GeometricExtents { get => _GeometricExtents; set => _GeometricExtents = value; }

        /// <summary>
        /// 不可见
        /// </summary>
        [Newtonsoft.Json.JsonProperty("V")]
        [Newtonsoft.Json.JsonIgnore]
        public bool Visible { get => _Visible; set => _Visible = value; }

        /// <summary>
        /// 需求修改的值，定义孤立图形几何值
        /// </summary>
        [Newtonsoft.Json.JsonProperty("G1")]
        [Newtonsoft.Json.JsonIgnore]
        public double GeometricError { set; get; }
        /// <summary>
        /// 贴图编号
        /// </summary>
        [Newtonsoft.Json.JsonProperty("TT")]
        public int Texture { get => texture; set => texture = value; }
        #endregion
    }
}
