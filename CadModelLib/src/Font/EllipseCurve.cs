using CadModelLib.CadModel.Common;

namespace CadModelLib.CadModel.Font
{
    /// <summary>
    /// Serialized with property names as written. Radius and Arotation are float, about 7
    /// significant digits, while the angles are double. Aclockwise is an int, so it is written as a
    /// number rather than true or false. StartPoint and EndPoint are doubles, not Point values.
    /// </summary>
    public class EllipseCurve
    {
        /// <summary>
        /// 中心点
        /// </summary>
        private Point center;
        /// <summary>
        /// 半径
        /// </summary>
        private float radius;
        /// <summary>
        /// 起始角
        /// </summary>
        private double startangle;
        /// <summary>
        /// 结束角
        /// </summary>
        private double endangle;
        /// <summary>
        /// 是否顺时针
        /// </summary>
        private int aclockwise;
        /// <summary>
        /// 旋转角
        /// </summary>
        private float arotation;
        /// <summary>
        /// 对应的逻辑中起点
        /// </summary>
        private double startPoint;
        /// <summary>
        /// 对应的逻辑中终点
        /// </summary>
        private double endPoint;

        /// <summary>
        /// 中心点
        /// </summary>
        public Point Center { get => center; set => center = value; }
        /// <summary>
        /// 半径
        /// </summary>
        public float Radius { get => radius; set => radius = value; }
        /// <summary>
        /// 起始角
        /// </summary>
        public double Startangle { get => startangle; set => startangle = value; }
        /// <summary>
        /// 结束角
        /// </summary>
        public double Endangle { get => endangle; set => endangle = value; }
        /// <summary>
        /// 是否顺时针
        /// </summary>
        public int Aclockwise { get => aclockwise; set => aclockwise = value; }
        /// <summary>
        /// 旋转角
        /// </summary>
        public float Arotation { get => arotation; set => arotation = value; }
        /// <summary>
        /// 对应的逻辑中起点
        /// </summary>
        public double StartPoint { get => startPoint; set => startPoint = value; }
        /// <summary>
        /// 对应的逻辑中终点
        /// </summary>
        public double EndPoint { get => endPoint; set => endPoint = value; }
    }
}
