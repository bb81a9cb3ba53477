/*
 * Text style record serialized with short keys: width factor as WF, handle as H, name as N and the
 * file name list as FN.
 */
using System.Collections.Generic;

namespace CadModelLib.CadModel.Font
{
    public class TextStyleModel
    {
        /// <summary>
        /// Has no initializer, so Filenames is null until set.
        /// </summary>
        private List<string> filenames;
        [Newtonsoft.Json.JsonProperty("WF")]
        public double WidthFactor { get; set; }
        [Newtonsoft.Json.JsonProperty("H")]
        public string Handle { get; set; }
        [Newtonsoft.Json.JsonProperty("N")]
        public string Name { get; set; }
        [Newtonsoft.Json.JsonProperty("FN")]
        public List<string> Filenames { get => filenames; set => filenames = value; }
    }
}
