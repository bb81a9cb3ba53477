/*
 * Describes one viewport as plain data: its centre point and size, the view target, centre, size
 * and direction inside it, twist angle, custom scale, layer and paper origin. Having no
 * JsonProperty attributes, every property, including the lower-case paperOrigin, is written under
 * its own name.
 */
using System;
using CadModelLib.CadModel.Common;

namespace CadModelLib.CadModel.Entity
{
    [Serializable]
    public class CadEntityByViewPort
    {
        //AcDbViewport
        public string Id { get; set; }
        public Point CenterPoint { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Point ViewTarget { get; set; }
        public Point ViewCenter { get; set; }
        public double ViewWidth { get; set; }
        public double ViewHeight { get; set; }
        public string Layer { get; set; }
        public Point ViewDirection { get; set; }
        public double TwistAngle { get; set; }
        public double CustomScale { get; set; }
        public Point paperOrigin { get; set; }
    }
}
