/*
 * A drawing path made of a command list plus fill, stroke and stroke width strings; commands is
 * null until assigned.
 */
using System.Collections.Generic;

namespace CadModelLib.CadModel.Font
{
    public class TTFPathModel
    {
        public List<TTFCommandsModel> commands { get; set; }
        public string fill { get; set; }
        public string stroke { get; set; }
        public string strokeWidth { get; set; }
    }
}
