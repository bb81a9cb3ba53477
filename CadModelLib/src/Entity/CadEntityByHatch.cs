/*
 * Carries one hatch fill as JSON data: the boundary as a single string, the hatch type, pattern
 * scale, texture background colour and gradient settings. All six gradient and shade properties
 * are marked JsonIgnore, so under default opt-out handling the only fill-style values in the JSON
 * are type, scale and background colour.
 */
using CadModelLib.CadModel.Common;
using Newtonsoft.Json;
using System;

namespace CadModelLib.CadModel.Entity
{
    [Serializable]
    public class CadEntityByHatch : AcDbEntity
    {
        private int textureBackgroungColor;
        /// <summary>
        /// BoundaryData and Elevation have no JsonProperty attribute, so they are written under
        /// their own property names rather than a short key.
        /// </summary>
        public string BoundaryData { get; set; }
        //实体法线描述
        [JsonProperty("N1")]
        public Point Normal { get; set; }
        private Box _GeometricExtents=new Box();
        [JsonProperty("BI")]
        public int BoxId { get; set; }
        [JsonProperty("P")]
        public Point Position { get; set; }
        [JsonProperty("SO")]
        public long Sort { get; set; }
        /// <summary>
        /// 来自源码： http://docs.autodesk.com/ACD/2011/ENU/filesOpenDesign2011/OpenDesign_School/OPM/OPM_RefDocs/AutoCADOPMcodesDocs/Odbx_help/_refdocs/html/w11/16f2ac0c-7b0e-ee3f-0936-a22c58572310.htm
        /// </summary>
        [JsonProperty("HT")]
        public int HatchType { get; set; }
        [JsonProperty("GA"), JsonIgnore]
        public double GradientAngle { get; set; }
        [JsonProperty("GN"), JsonIgnore]
        public string GradientName { get; set; }
        [JsonProperty("GCM"), JsonIgnore]
        public int GradientOneColorMode { get; set; }
        [JsonProperty("GC1"), JsonIgnore]
        public int GradientColor1 { get; set; }
        [JsonProperty("GC2"), JsonIgnore]
        public int GradientColor2 { get; set; }
        [JsonProperty("STV"), JsonIgnore]
        public double ShadeTintValue { get; set; }

        [JsonProperty("TBC")]
        public int TextureBackgroungColor { get => textureBackgroungColor; set => textureBackgroungColor = value; }
        [JsonProperty("HPS")]
        public double PatternScale { get; set; }
        public double Elevation { get; set; }
    }
}
