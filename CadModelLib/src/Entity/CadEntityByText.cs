/*
 * Describes one text entity as JSON data: the string, insertion and alignment points, height and
 * widths, rotation, line spacing, font, mirroring flags, direction and inline style runs. The same
 * class is the element type of a block reference's attribute list, which is where its Tag under
 * "T3" comes into play. Thickness and the five column and contents members are marked JsonIgnore,
 * so under default opt-out handling the text string travels only as Text under "T1".
 */
using System;
using System.Collections.Generic;
using CadModelLib.CadModel.Common;
using Newtonsoft.Json;
namespace CadModelLib.CadModel.Entity
{
    [Serializable]
    public class CadEntityByText : AcDbEntity
    {
        //来自AcDbText
        //The attachment point defines which point of the text entity is to be taken when it comes to aligning the text.
        //附着点定义应采取时文字实体，这是关于对齐文本的哪一点。
        private int attachmentPoint;
        /// <summary>
        /// drawingDirection and attachmentPoint are raw integers with no range check.
        /// </summary>
        private int drawingDirection;
        private double height;
        private Point position;
        private string text;
        private double width;
        private double _Rotation;
        private double _lineHeight;

        [JsonProperty("AP")]
        public int AttachmentPoint { get => attachmentPoint; set => attachmentPoint = value; }
        [JsonProperty("DD")]
        public int DrawingDirection { get => drawingDirection; set => drawingDirection = value; }
        [JsonProperty("H1")]
        public double Height { get => height; set => height = value; }
        [JsonProperty("P")]
        public Point Position { get => position; set => position = value; }

        /// <summary>
        /// 文本内容
        /// </summary>
        [JsonProperty("T1")]
        public string Text { get => text; set => text = value; }

        /// <summary>
        /// TextHeight under "T2" and Height under "H1" are separate values; nothing here derives
        /// one from the other.
        /// </summary>
        [JsonProperty("T2")]
        public double TextHeight { get; set; }

        [JsonProperty("W")]
        public double Width { get => width; set => width = value; }

        [JsonProperty("RT")]
        public double Rotation { get => _Rotation; set => _Rotation = value; }
        [JsonProperty("LH")]
        public double LineHeight { get => _lineHeight; set => _lineHeight = value; }
        [JsonProperty("T"), JsonIgnore]
        public double Thickness { get; set; }

        /// <summary>
        /// BoundingPoint has no initializer, so it is null until assigned and is written as JSON
        /// null by default.
        /// </summary>
        [JsonProperty("BP")]
        public List< Point> BoundingPoint { get; set; }
        [JsonProperty("F")]
        public string Font { get; set; }
        [JsonProperty("LSF")]
        public double LineSpacingFactor { get; set; }
        [JsonProperty("AW")]
        public double ActualWidth { get; set; }
        /// <summary>
        /// These ignored members name JSON keys equal to their own names, but JsonIgnore keeps
        /// those keys from being written or read.
        /// </summary>
        [JsonProperty("ColumnGutterWidth"), JsonIgnore]
        public double ColumnGutterWidth { get; set; }
        [JsonProperty("ColumnWidth"), JsonIgnore]
        public double ColumnWidth { get; set; }
        [JsonProperty("Contents"), JsonIgnore]
        public string Contents { get; set; }
        [JsonProperty("CRTF"), JsonIgnore]
        public string ContentsRTF { get; set; }
        [JsonProperty("ColumnCount"), JsonIgnore]
        public int ColumnCount { get; set; }
        [JsonProperty("WF")]
        public double WidthFactor { get; set; }

        private Box _GeometricExtents=new Box();

        [JsonProperty("BI")]
        public int BoxId { get; set; }
        [JsonProperty("IsTTF")]
        public bool IsTTF { get; set; }
        [JsonProperty("AP1")]
        public Point AlignmentPoint { get; set; }
        [JsonProperty("T3")]
        public string Tag { get; set; }
        /// <summary>
        /// LineSpaceDistance and LineSpacingFactor are stored independently; neither is computed
        /// from the other.
        /// </summary>
        [JsonProperty("LSD")]
        public double LineSpaceDistance { get; set; }
        [JsonProperty("SO")]
        public long Sort { get; set; }
        [JsonProperty("ILFS")]
        public MultilineInlineStyleModel InlineFontStyles { get; set; }
        [JsonProperty("N1")]
        public Point Normal { get; set; }
        /// <summary>
        /// Mirroring is kept per axis as two booleans under "IMIX" and "IMIY".
        /// </summary>
        [JsonProperty("IMIX")]
        public bool IsMirroredInX { get; set; }
        [JsonProperty("IMIY")]
        public bool IsMirroredInY { get; set; }
        [JsonProperty("D")]
        public Point Direction { get; set; }
    }
}
