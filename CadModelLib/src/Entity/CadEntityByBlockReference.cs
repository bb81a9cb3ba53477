/*
 * Describes one inserted block as JSON data: block name and handle, insertion point, rotation,
 * scale, transform matrix and clip bound, plus the attributes attached to it. Attribute values
 * appear twice, as whole CadEntityByText objects under "A2" and as a string-to-string map under
 * "A3", and nothing in the class keeps the two in step.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using CadModelLib.CadModel.Common;

namespace CadModelLib.CadModel.Entity
{
    [Serializable]
    public class CadEntityByBlockReference : AcDbEntity
    {
        //块名称
        private string name;

        //块定位点坐标
        private Point position;
        //块的Rotation
        private double _Rotation;

        /// <summary>
        /// 获取或设置块名称
        /// </summary>
        [JsonProperty("N")]
        public string Name { get => name; set => name = value; }

        /// <summary>
        /// 块定位点坐标
        /// </summary>
        [JsonProperty("P")]
        public Point Position { get => position; set => position = value; }

        /// <summary>
        /// 获取或设置是否自动释放
        /// </summary>
        [JsonProperty("AD"),JsonIgnore]
        public bool AutoDelete { get; set; }

        //块的旋转角度
        [JsonProperty("RT")]
        public double Rotation { get => _Rotation; set => _Rotation = value; }
        //块的缩放参数
        [JsonProperty("S")]
        public Point Scale { get; set; }
        //块的剪裁矩形描述
        [JsonProperty("SFB")]
        public SpatialFilterBound SpatialFilterBound { get; set; }

        //是内嵌块
        [JsonProperty("I")]
        public bool IsInsertBlock { get; set; }

        //填充范围
        private Box _GeometricExtents=new Box();

        //搜索索引编号
        [JsonProperty("BI")]
        public int BoxId { get; set; }
        //实体法线描述
        [JsonProperty("No")]
        public Point Normal { get; set; }

        /// <summary>
        /// 属性定位点、属性值
        /// </summary>
        [JsonProperty("A2")]
        public List<CadEntityByText> AttributeReferences { get; set; } = new List<CadEntityByText>();

        private Dictionary<string, string> _AttributeReferences = new Dictionary<string , string>();

        /// <summary>
        /// 属性样式、属性值
        /// </summary>
        [JsonProperty("A3")]
        public Dictionary<string,string> AttrTextProperties { get => _AttrTextProperties; set => _AttrTextProperties = value; }
        [JsonProperty("BH")]
        public string BlockHandle { get; set; }
        /// <summary>
        /// Sort is marked JsonIgnore here, unlike every other entity class in this model, so under
        /// default opt-out handling a block reference's sort order is not carried in the JSON.
        /// </summary>
        [JsonProperty("SO"), JsonIgnore]
        public long Sort { get; set; }
        /// <summary>
        /// The transform is a bare double array with no length check; it is null until assigned and
        /// is written as a JSON array.
        /// </summary>
        [JsonProperty("BTF")]
        public double[] BlockTransform { get; set; }

        /// <summary>
        /// Declared after the property that reads it, but field initializers run before any
        /// constructor body, so AttrTextProperties starts as an empty map and is null only if null
        /// is assigned.
        /// </summary>
        private Dictionary<string, string> _AttrTextProperties = new Dictionary<string, string>();
    }
}
