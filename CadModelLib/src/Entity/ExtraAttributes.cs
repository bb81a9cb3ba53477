/*
 * Serializable extra data for one entity: a handle, a block-insert flag, font names, a TrueType
 * flag, a color index, a block line weight and a Sort number. Handle starts as an empty string
 * rather than null; the font strings start null.
 */
using System;

namespace CadModelLib.CadModel.Entity
{
    [Serializable]
    public class ExtraAttributes 
    {
        private SpatialFilterBound spatialFilterBound = new SpatialFilterBound();
        public string Handle { get; set; } = string.Empty;
        public bool IsInsertBlock { get; set; }
        public string FontStyleName { get; set; }
        public string FontFileName { get; set; }
        public string BigFontFileName { get; set; }
        public bool IsTTF { get; set; }
        public int ColorIndex { get; set; }
        public double BlockLineWeight { get; set; }
        public long Sort { get; set; }
    }
}
