using CadModelLib.CadModel.Common;

namespace accoreconsole
{
    /// <summary>
    /// 字体类型
    /// </summary>
    public enum FontType
    {
        /// <summary>
        /// 小字体
        /// </summary>
        Shapes = 0,
        /// <summary>
        /// 大字体
        /// </summary>
        BigFont = 1,
        /// <summary>
        /// Unicode字体
        /// </summary>
        Unifont = 2
    }
    /// <summary>
    /// The numbers match the codes described on UnifontImformatiom.showType, where 0 is horizontal
    /// and 1 is vertical, so the values must not be renumbered. 2 marks a font that can be used
    /// both ways.
    /// </summary>
    public enum FontEnableType
    {
        HorizontalOnly = 0,
        VerticalOnly = 1,
        DoubleEable = 2,

    }
    /// <summary>
    /// UNITFONT字体头信息
    /// </summary>
    public struct UnifontImformatiom
    {
        /// <summary>
        /// 文件头
        /// </summary>
        public string header;
        /// <summary>
        /// 基线以上高度
        /// </summary>
        public byte baseUpHeight;
        /// <summary>
        /// 基线以下高度
        /// </summary>
        public byte baseDownHeight;
        /// <summary>
        /// 横竖标示，1：竖排，0：横排
        /// </summary>
        public FontEnableType showType;
        /// <summary>
        /// 是否是unicode，1：unicode，0：非unicode，
        /// </summary>
        public byte isUnicode;
        /// <summary>
        /// 标识是否可用，1：可用，0：不可用，unicode新增
        /// </summary>
        public byte isEnable;
    }


    /// <summary>
    /// SHP字体头信息
    /// </summary>
    public struct ShapesImformatiom
    {
        /// <summary>
        /// 文件头
        /// </summary>
        public string header;
        /// <summary>
        /// 基线以上高度
        /// </summary>
        public byte baseUpHeight;
        /// <summary>
        /// 基线以下高度
        /// </summary>
        public byte baseDownHeight;
    }

    /// <summary>
    /// SHX文字索引结构
    /// </summary>
    public struct ShapesIndex
    {
        /// <summary>
        /// 字符标示
        /// </summary>
        public short code;
        /// <summary>
        /// 矢量字符长度
        /// </summary>
        public short length;
    }

    /// <summary>
    /// Unicode文字索引结构
    /// </summary>
    public struct UnicodeIndex
    {
        /// <summary>
        /// 字符标示
        /// 小端字节顺序
        /// </summary>
        public int code;
        /// <summary>
        /// 矢量字符长度
        /// </summary>
        public short length;
    }

    /// <summary>
    /// 大字体文字索引结构
    /// </summary>
    public struct BigFontIndex
    {
        /// <summary>
        /// 字符标示
        /// </summary>
        public short code;
        /// <summary>
        /// 矢量字符长度
        /// </summary>
        public short length;
        /// <summary>
        /// 文件中的地址
        /// </summary>
        public int address;
    }

   
    /// <summary>
    /// 内部使用编码结构
    /// </summary>
    struct StringCode
    {
        /// <summary>
        ///字符开始
        /// </summary>
        public short begin;
        /// <summary>
        ///字符结束
        /// </summary>
        public short end;
    }
}
