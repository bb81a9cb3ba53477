/*
 * Names a shape font file and its companion big-font file as two settable strings.
 */
namespace CadModelLib.CadModel.Font
{
    public class ShapeFontClass
    {
        private string _FileName;
        private string _BigFileName;

        public string FileName { get => _FileName; set => _FileName = value; }
        public string BigFileName { get => _BigFileName; set => _BigFileName = value; }
    }
}
