/*
 * Describes one multiline entity as JSON data by its style name, justification, scale and start
 * and end cap flags, with no vertex list of its own. NumberOfVertices is marked JsonIgnore, so the
 * count is not written, and Justification is a raw integer with no range check.
 */
using Newtonsoft.Json;
using CadModelLib.CadModel.Common;
using System;

namespace CadModelLib.CadModel.Entity
{
    [Serializable]
    public class CadEntityByMLine :AcDbEntity
    {
        /// <summary>
        /// justification for the multiline element relative ti its internal points (AcDbMline.Justification)
        /// </summary>
        [JsonProperty("J")]
        public int Justification { get; set; }
        [JsonProperty("V"),JsonIgnore]
        public int NumberOfVertices { get; set; }
        [JsonProperty("S")]
        public double Scale { get; set; }
        [JsonProperty("MS")]
        public string MlineStyleName { get; set; }
        [JsonProperty("SC")]
        public bool SupressStartCaps { get; set; }
        [JsonProperty("EC")]
        public bool SupressEndCaps { get; set; }
        [JsonProperty("SO")]
        public long Sort { get; set; }
        //实体法线描述
        [JsonProperty("N1")]
        public Point Normal { get; set; }
    }
}
