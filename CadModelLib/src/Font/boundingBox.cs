/*
 * Integer box bounds, minimum and maximum in x and y, used by the font metric records.
 */
using System;

namespace CadModelLib.CadModel.Font
{
    public class boundingBox
    {
        public Int32 yMin { get; set; }
        public Int32 xMin { get; set; }
        public Int32 yMax { get; set; }
        public Int32 xMax { get; set; }
    }
}
