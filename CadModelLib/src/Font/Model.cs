/*
 * Holds one drawing step as either an elliptic curve or a line point, plus a WriteDown flag that
 * defaults to true.
 */
using CadModelLib.CadModel.Common;

namespace CadModelLib.CadModel.Font
{
    public class Model
    {
        private bool writeDown = true;

        private EllipseCurve ellipseCurve;
        private Point line;

        public EllipseCurve EllipseCurve { get => ellipseCurve; set => ellipseCurve = value; }
        public Point Line { get => line; set => line = value; }
        public bool WriteDown { get => writeDown; set => writeDown = value; }
    }
}
