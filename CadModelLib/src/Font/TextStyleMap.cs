/*
 * Maps a text style name to its font and big-font file names, a TrueType flag and an X scale.
 */
namespace CadModelLib.CadModel.Font
{
    public class TextStyleMap
    {
        public string StyleName { get; set; }
        public string FontFileName { get; set; }
        public string BigFontFileName { get; set; }
        public bool IsTTF { get; set; }
        public double XScale { get; set; }

    }
}
