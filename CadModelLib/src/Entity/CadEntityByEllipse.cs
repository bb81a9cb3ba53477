/*
 * Holds one ellipse as JSON data, repeating the arc's centre, angles and radius and adding
 * lineweight, axis data and an in-plane angle. The shape is described several ways at once:
 * MajorRadius and MinorRadius as lengths, MajorAxis and MinorAxis as vectors from the centre, and
 * RadiusRatio, and the class derives none of them from the others. RadiusRatio is marked
 * JsonIgnore, so under default opt-out handling the ratio reaches JSON only through the radii or
 * axes a writer fills.
 */
using System;
using CadModelLib.CadModel.Common;
using Newtonsoft.Json;

namespace CadModelLib.CadModel.Entity
{
    [Serializable]
    public class CadEntityByEllipse : AcDbCurve
    {
        private double angleLength;
        private Point center;
        private double endAngle;
        /// <summary>
        /// Backs Lineweight, written under "LW"; the arc class has no such value.
        /// </summary>
        private double lineweight;
        private double radius;
        private double startAngle;

        //Length of the major axis of an ellipse
        private double _MajorRadius;

        //Secondary axis length of an ellipse
        private double _MinorRadius;

        /// <summary>
        /// As on the arc, JsonIgnore drops AngleLength, so a reader that needs the angular span has
        /// only "SA" and "EA" to work from.
        /// </summary>
        [JsonProperty("AL"), JsonIgnore]
        public double AngleLength { get => angleLength; set => angleLength = value; }
        [JsonProperty("C")]
        public Point Center { get => center; set => center = value; }
        [JsonProperty("EA")]
        public double EndAngle { get => endAngle; set => endAngle = value; }
        [JsonProperty("LW")]
        public double Lineweight { get => lineweight; set => lineweight = value; }
        [JsonProperty("RD")]
        public double Radius { get => radius; set => radius = value; }
        [JsonProperty("SA")]
        public double StartAngle { get => startAngle; set => startAngle = value; }        
        [JsonProperty("MR1")]
        public double MajorRadius { get => _MajorRadius; set => _MajorRadius = value; }
        [JsonProperty("MR2")]
        public double MinorRadius { get => _MinorRadius; set => _MinorRadius = value; }

        /// <summary>
        /// Unlike the arc's, this AutoDelete has no ignore attribute and is written and read under
        /// "AD".
        /// </summary>
        [JsonProperty("AD")]
        public bool AutoDelete { get; set; }
        [JsonProperty("P")]
        public Point Position { get; set; }

        /// <summary>
        /// AcDbEllipse对象中的MajorAxis属性，
        ///椭圆的主轴，在世界坐标系中的长度和方向。它是圆心为参考点向量，表示椭圆的半径。
        /// </summary>
        [JsonProperty("MA1")]
        public Point MajorAxis { get; set; }

        /// <summary>
        /// AcDbEllipse对象中的MinorAxis属性，
        ///椭圆的次轴，在世界坐标系中的长度和方向。它是圆心为参考点向量，表示椭圆的半径。
        /// </summary>
        [JsonProperty("MA2")]
        public Point MinorAxis { get; set; }
        /// <summary>
        /// [AcDbEllipse对象中的RadiusRatio属性]
        /// (https://help.autodesk.com/view/OARX/2017/CHS/?guid=OARX-RefGuide-ActiveXAPI_properties_of_acdbellipse_AcDbEllipse_RadiusRatio)
        ///椭圆的次轴与主轴的比率。
        /// </summary>
        [JsonProperty("RR"),JsonIgnore]
        public double RadiusRatio {get;set;}

        //实体法线描述
        [JsonProperty("N1")]
        public Point Normal { get; set; }

        private Box _GeometricExtents=new Box();
        //实体的XY平面旋转角度
        [JsonProperty("A")]
        public double Angle { get; set; }

        //搜索索引编号
        [JsonProperty("BI")]
        public int BoxId { get; set; }
        [JsonProperty("SO")]
        public long Sort { get; set; }
    }
}
