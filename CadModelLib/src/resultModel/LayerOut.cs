/*
 * Exported layer group in which only the layer dictionary, mapping string keys to layerBolck
 * entries, reaches JSON; Files, Num and BHN are JsonIgnore.
 */
using System;
using System.Collections.Generic;

namespace CadModelLib.CadModel.resultModel
{
    /// <summary>
    /// 导出层
    /// </summary>
    public class LayerOut
    {
        private List<String> files;
        private Int32 num;
        /// <summary>
        /// Has no initializer, so layer is null until assigned and callers must create the
        /// dictionary before adding to it.
        /// </summary>
        private Dictionary<string, layerBolck> _layeritem;

        /// <summary>
        /// （O）图层集合
        /// </summary>
        public Dictionary<String, layerBolck> layer { get => _layeritem; set => _layeritem = value; }

        /// <summary>
        /// （O）块名集合
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public List<String> Files { get => files; set => files = value; }
        /// <summary>
        /// （O）图层个数
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Int32 Num { get => num; set => num = value; }
        /// <summary>
        /// Backs BHN; it defaults to 0 and is never serialized.
        /// </summary>
        private int _BHN;
        /// <summary>
        /// 是否有boundaryhatch
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int BHN { get => _BHN; set => _BHN = value; }
    }
}
