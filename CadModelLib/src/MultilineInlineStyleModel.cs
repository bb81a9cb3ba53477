using System.Collections.Generic;

namespace CadModelLib.CadModel
{
    /// <summary>
    /// 导出行内样式模型
    /// </summary>
    public class MultilineInlineStyleModel
    {
        /// <summary>
        /// 文本
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Text { get; set; }
        /// <summary>
        /// 字体
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Dictionary<string, string> FontList { get; set; }
        /// <summary>
        /// 颜色
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Dictionary<string, string> ColorList { get; set; }
    }
}
