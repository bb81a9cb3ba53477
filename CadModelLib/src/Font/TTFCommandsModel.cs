/*
 * One path command: a type string and nullable coordinates, so absent values stay null rather than
 * becoming zero.
 */
namespace CadModelLib.CadModel.Font
{
    public class TTFCommandsModel
    {
        public string type { get; set; }
        public float? x { get; set; }
        public float? y { get; set; }
        public double? x1 { get; set; }
        public double? y1 { get; set; }
        public double? x2 { get; set; }
        public double? y2 { get; set; }
    }
}
