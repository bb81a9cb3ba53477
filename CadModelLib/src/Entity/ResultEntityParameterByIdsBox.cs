/*
 * Per-entity result holding a Center point, an integer EntitySize, a handle string and an IsBound
 * flag that defaults to false.
 */
using CadModelLib.CadModel.Common;

namespace CadModelLib.CadModel.Entity
{
    public class ResultEntityParameterByIdsBox
    {
        bool isBound = false;
        Point _Center;
        int _EntitySize;
        string _Handle;

        public bool IsBound { get => isBound; set => isBound = value; }
        public Point Center { get => _Center; set => _Center = value; }
        public int EntitySize { get => _EntitySize; set => _EntitySize = value; }
        public string Handle { get => _Handle; set => _Handle = value; }
    }
}
