using CadModelLib.CadModel.Common;
using System;
using System.Collections.Generic;

namespace CadModelLib.CadModel.resultModel
{
    /// <summary>
    ///  根集合（O +Only- 需要保留的字段写在()中）
    /// </summary>
    public class root
    {
        private string _ver;
        private ViewPort _ViewPort;
        private List<string> _block;
        private int _InsertNum;
        /// <summary>
        /// 版本信息
        /// </summary>
        public string Ver { get => _ver; set => _ver = value; }
        /// <summary>
        /// 视口
        /// </summary>
        public Dictionary<string, ViewPort> ViewPort { get; set; }
        /// <summary>
        /// 块参照名
        /// </summary>
        public List<string> Block { get => _block; set => _block = value; }

        /// <summary>
        /// 块参照个数
        /// </summary>
        public int BlockNum { get; set; }
        /// <summary>
        /// This, LayOut, Font, FontStyle, ColorList and InsertFileName are initialized here, so
        /// they serialize as empty objects or arrays rather than null. Members without an
        /// initializer, such as ViewPort, EntityBox or LineTypeFile, are written as null until set.
        /// </summary>
        private Dictionary<string, LayerOut> layer = new Dictionary<string, LayerOut>();
        /// <summary>
        /// 图层
        /// </summary>
        public Dictionary<string, LayerOut> LayerOut { get => layer; set => layer = value; }
        /// <summary>
        /// Both the outer and inner keys become JSON property names. Each inner AcDbViewport is
        /// written with its full property names.
        /// </summary>
        private Dictionary<string, Dictionary<string, Entity.AcDbViewport>> lay = new Dictionary<string, Dictionary<string, Entity.AcDbViewport>>();
        /// <summary>
        /// 图纸空间布局
        /// </summary>
        public Dictionary<string, Dictionary<string, Entity.AcDbViewport>> LayOut { get => lay; set => lay = value; }
        //添加字体
        private Dictionary<string, List<string>> _Font = new Dictionary<string, List<string>>();
        private Dictionary<string, Font.TextStyleModel> _FontStyle = new Dictionary<string, Font.TextStyleModel>();
        private Dictionary<Int32, Common.Box> _BoxList = new Dictionary<Int32, Common.Box>();
        /// <summary>
        /// Json.NET writes Int32 dictionary keys as strings, so the client sees a key such as "7"
        /// rather than the number 7.
        /// </summary>
        private Dictionary<Int32, Int32> _ColorList = new Dictionary<Int32, Int32>();
        private Dictionary<string, List<string>> _DicBlockChildParent = new Dictionary<string, List<string>>();
        /// <summary>
        /// For IFN, LTS, LTF, LTFT, EBOX, LWD, LWU, LWDIS, AUT and IAUT, the JsonProperty name is
        /// the JSON key. Renaming the C# property leaves the output unchanged; changing the
        /// attribute does not. LTS here is the drawing-wide value, and AcDbEntity writes its own
        /// LTS on each entity, so the two never meet in one object.
        /// </summary>
        private List<string> _InsertFileName = new List<string>();
        /// <summary>
        /// 字体名对应文件名
        /// </summary>
        public Dictionary<string, List<string>> Font { get => _Font; set => _Font = value; }
        /// <summary>
        /// FontStyle has no JsonProperty, so its key stays FontStyle. Each value uses
        /// TextStyleModel's short keys WF, H, N and FN.
        /// </summary>
        public Dictionary<string, Font.TextStyleModel> FontStyle { get => _FontStyle; set => _FontStyle = value; }
        /// <summary>
        /// 颜色索引
        /// </summary>
        public Dictionary<Int32, Int32> ColorList { get => _ColorList; set => _ColorList = value; }
        /// <summary>
        /// (+O) 块插入文件集合
        /// </summary>
        [Newtonsoft.Json.JsonProperty("IFN")]
        public List<string> InsertFileName { get => _InsertFileName; set => _InsertFileName = value; }
        /// <summary>
        /// (+O)块插入数量
        /// </summary>
        public Int32 InsertNum { get => _InsertNum; set => _InsertNum = value; }
        /// <summary>
        /// 线形系数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("LTS")]
        public double LTSCALE { get; set; }
        /// <summary>
        ///（-O） 块表中的线型文件
        /// </summary>
        [Newtonsoft.Json.JsonProperty("LTF")]
        public List<string> LineTypeFile { get; set; }
        /// <summary>
        /// (-O-N)  线形绘制有断点，省略号的shx|ttf
        /// </summary>
        [Newtonsoft.Json.JsonProperty("LTFT")]
        public List<string> LineTypeFontTrail { get; set; }
        /// <summary>
        ///(+O) 实体包围盒
        /// </summary>
        [Newtonsoft.Json.JsonProperty("EBOX")]
        public List<string> EntityBox { get; set; }
        /// <summary>
        /// (O) 线宽默认值
        /// </summary>
        [Newtonsoft.Json.JsonProperty("LWD")]
        public double LwDefault { get; set; }
        /// <summary>
        /// (O)线宽单位
        /// </summary>
        [Newtonsoft.Json.JsonProperty("LWU")]
        public Int32 LwUnits { get; set; }
        /// <summary>
        /// (O)线宽是否需要显示
        /// </summary>
        [Newtonsoft.Json.JsonProperty("LWDIS")]
        public Int32 LwDisplay { get; set; }
        /// <summary>
        /// 2d边界填充
        /// </summary>
        public Int32 FILLMODE { get; set; }
        /// <summary>
        /// (-O)认证信息
        /// </summary>
        [Newtonsoft.Json.JsonProperty("AUT")]
        public string Authentication { get; set; }
        /// <summary>
        /// (-O)是否授权
        /// </summary>
        [Newtonsoft.Json.JsonProperty("IAUT")]
        public Int32 IsAuthorization { get; set; }
        /// <summary>
        /// 模型空间的revitesid handle列表（后台用）
        /// </summary>
        public Dictionary<string, List<string>> RviteHandle { get; set; }
        /// <summary>
        /// handle=>rvite（后台用）
        /// </summary>
        public Dictionary<string, string> HandleRvite { get; set; }
        /// <summary>
        /// 当前视图 3DSolid模型要绘制时，前端需要知道是图纸还是空间的绘制，因为视角不同
        /// </summary>
        public Entity.AcDbViewport ViewportActive { get; set; }
        /// <summary>
        /// （-O）当前UCS  左边坐标轴的X 右边坐标轴的X 原点  ->用于生成依赖snap
        /// </summary>
        public double[] CurrentUserCoordinateSystem { get; set; }
        /// <summary>
        /// 布局名对应handles
        /// </summary>
        public Dictionary<string, List<string>> LayoutHandle { get; set; }
        /// <summary>
        /// 空间布局名，主要是为了html页面上添加选项卡
        /// </summary>
        public Dictionary<string, List<string>> BlockNameHandle { get; set; }

        /// <summary>
        /// 插入单位
        /// </summary>
        public double INSUNITS { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        public double Geolongitude { get; set; }
        /// <summary>
        /// 纬度
        /// </summary>
        public double Geolatitude { get; set; }
        /// <summary>
        /// 高
        /// </summary>
        public double GeotransHeight { get; set; }
        /// <summary>
        /// 图纸空间名称
        /// </summary>
        public List<string> PaperSpaceNames { get; set; }

        /// <summary>
        /// 文字大小
        /// </summary>
        public double DimtextHeight { get; set; }
    }

    /// <summary>
    /// Distinct from AcDbViewport: it carries bounding boxes, a center and a size, and its JSON
    /// keys are the property names.
    /// </summary>
    public class ViewPort
    {
        /// <summary>
        /// BoundingBox and ExtBox both start null and are written as null unless assigned.
        /// </summary>
        private Common.Box _BoundingBox;
        /// <summary>
        ///  包围盒
        /// </summary>
        public Common.Box BoundingBox { get => _BoundingBox; set => _BoundingBox = value; }

        /// <summary>
        /// 中心点
        /// </summary>
        public Point CenterPoint { get => _CenterPoint; set => _CenterPoint = value; }

        /// <summary>
        /// 高
        /// </summary>
        public double Height { get => _Height; set => _Height = value; }
        /// <summary>
        /// 宽
        /// </summary>
        public double Width { get => _Width; set => _Width = value; }
        private Point _CenterPoint;
        private double _Height;
        private double _Width;
        private Common.Box _ExtBox;
        /// <summary>
        /// 外延包围盒
        /// </summary>
        public Common.Box ExtBox { get => _ExtBox; set => _ExtBox = value; }
    }
}
