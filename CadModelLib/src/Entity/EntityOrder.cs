/*
 * Pairs a ResultEntityParameterByIdsBox with a Distance value, which starts at 0.
 */
using CadModelLib.CadModel.Common;

namespace CadModelLib.CadModel.Entity
{
    public class EntityOrder
    {
        ResultEntityParameterByIdsBox entity;
        double _Distance = 0;

        public ResultEntityParameterByIdsBox Entity { get => entity; set => entity = value; }
        public double Distance { get => _Distance; set => _Distance = value; }
    }
}
