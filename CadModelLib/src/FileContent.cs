/*
 * Pairs a file path with that file's text content as two settable strings.
 */
namespace CadModelLib.CadModel
{
    public class FileContent
    {
        public string filePath { get; set; }
        public string content { get; set; }
    }
}
