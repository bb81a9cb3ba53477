using CadModelLib.CadModel.Common;

namespace CadModelLib.CadModel.Entity
{
    /// <summary>
    /// No JsonProperty attributes, so the keys are the full property names, and the Point members
    /// start null. In AutoCAD, ViewDirection points from Target toward the camera.
    /// </summary>
    public class AcDbViewport
    {
        /// <summary>
        /// 视口中心
        /// </summary>
        public Common.Point CenterPoint { get; set; }
        /// <summary>
        /// 宽
        /// </summary>
        public double Width { get; set; }
        /// <summary>
        /// 高
        /// </summary>
        public double Height { get; set; }
        /// <summary>
        /// 视图目标点
        /// </summary>
        public Point Target { get; set; }
        /// <summary>
        /// DIRECTION  方向
        /// </summary>
        public Point ViewDirection { get; set; }
        /// <summary>
        /// UCS 的YAXIS方向
        /// </summary>
        public Point UcsYaxis { get; set; }
        /// <summary>
        /// UCS 的XAXIS方向
        /// </summary>
        public Point UcsXaxis { get; set; }
        /// <summary>
        /// UCS 的原点坐标
        /// </summary>
        public Point UcsOrigin { get; set; }
        /// <summary>
        /// 镜头焦点长度
        /// </summary>
        public double LensLength { get; set; }
    }
}
