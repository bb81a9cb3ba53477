/*
 * Per-layer record holding an Id, an integer Box index, block file names, frozen and off flags, a
 * color, a line weight and a list of handles. Id, Box and File are JsonIgnore. Color and
 * LineWeight reuse the C2 and LW keys that AcDbEntity uses, while IsFrozen, IsOff and Handles keep
 * their own names.
 */
using CadModelLib.CadModel.Common;
using System;
using System.Collections.Generic;

namespace CadModelLib.CadModel.resultModel
{
    /// <summary>
    /// （O）图层
    /// </summary>
    public class layerBolck
    {
        private Int32 id;
        /// <summary>
        /// Box is an Int32 index, not a geometric Common.Box.
        /// </summary>
        private Int32 box;
        /// <summary>
        /// file and Handles have no initializer and are null until set.
        /// </summary>
        private List<string> file;
        private bool _IsFrozen;
        private bool _IsOff;
        private Int32 _Color;

        /// <summary>
        /// （+O）图层序号
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Int32 Id { get => id; set => id = value; }
        /// <summary>
        /// (-O）包围盒序号
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Int32 Box { get => box; set => box = value; }
        /// <summary>
        /// (-O-N）模块定义
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public List<string> File { get => file; set => file = value; }
        /// <summary>
        /// 是否冻结
        /// </summary>
        public bool IsFrozen { get => _IsFrozen; set => _IsFrozen = value; }
        /// <summary>
        /// 是否不可见
        /// </summary>
        public bool IsOff { get => _IsOff; set => _IsOff = value; }
        /// <summary>
        /// （O）颜色
        /// </summary>
        [Newtonsoft.Json.JsonProperty("C2")]
        public Int32 Color { get => _Color; set => _Color = value; }
        /// <summary>
        /// （O）线宽
        /// </summary>
        [Newtonsoft.Json.JsonProperty("LW")]
        public double LineWeight { get; set; }
        /// <summary>
        /// handle集合
        /// </summary>
        public List<string> Handles { get; set; }
    }
}
