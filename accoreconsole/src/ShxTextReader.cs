/*
 * Parses SHX font files in three layouts and turns one glyph's shape-definition bytes into pen
 * strokes. Read consumes the text header and picks the layout from its second word. It then fills
 * a code-to-bytes table and an ordered code list, so every other call depends on an earlier Read.
 * ReadCode walks one glyph through Draw, which sends each command byte to the movement and arc
 * helpers. These helpers share a ShapeState holding position, scale, pen and a point stack; they
 * append numbered entries to the result and collect points for the bounding box. Subshape
 * re-enters Draw with the same state, up to a fixed depth.
 */
using CadModelLib.CadModel.Common;
using CadModelLib.CadModel.Font;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace accoreconsole
{
    /// <summary>
    /// SHX形字体读取：读取小字体(shapes)、大字体(bigfont)与Unicode字体(unifont)，按编码索引各形，
    /// 并把形定义字节转换为笔迹路径（抬笔移动、落笔画线、圆弧）。
    /// </summary>
    public class ShxTextReader
    {
        /// <summary>
        /// 子形嵌套的最大深度，防止互相引用的形无限递归
        /// </summary>
        private const int MaxSubshapeDepth = 16;

        /// <summary>
        /// 16个方向的单位向量（方向码0为正东，逆时针，落在边长为2的正方形上）
        /// </summary>
        private static readonly double[] DirX = { 1, 1, 1, 0.5, 0, -0.5, -1, -1, -1, -1, -1, -0.5, 0, 0.5, 1, 1 };
        /// <summary>
        /// Each vector byte's low nibble picks an entry in these two tables and its high nibble
        /// multiplies it, so byte 0x34 moves (0, 3) and 0x2A moves (-2, -2) before the scale is
        /// applied.
        /// </summary>
        private static readonly double[] DirY = { 0, 0.5, 1, 1, 1, 1, 1, 0.5, 0, -0.5, -1, -1, -1, -1, -1, -0.5 };

        /// <summary>
        /// Set by Read; it decides which record Up and Down report and how subshape operands are
        /// laid out in Subshape and SkipCommand.
        /// </summary>
        private FontType fontType;
        /// <summary>
        /// For small and big fonts this receives the header text and, from shape 0, the two
        /// heights.
        /// </summary>
        private ShapesImformatiom shapesInfo;
        /// <summary>
        /// For unicode fonts the heights, mode and flags come from the info block read before the
        /// glyphs.
        /// </summary>
        private UnifontImformatiom unifontInfo;
        /// <summary>
        /// Lead-byte ranges from a big font header, read by IsDoubleByte.
        /// </summary>
        private readonly List<StringCode> escapeCodes = new List<StringCode>();
        /// <summary>
        /// codes keeps the first-seen order of glyph codes, while shapes maps each code to its
        /// definition with the name already removed; a repeated code replaces the bytes but keeps
        /// its original place in codes.
        /// </summary>
        private readonly List<int> codes = new List<int>();
        private readonly Dictionary<int, byte[]> shapes = new Dictionary<int, byte[]>();

        /// <summary>
        /// 基线以上高度
        /// </summary>
        public int Up
        {
            // Subshape uses this value as the divisor when it scales a placed big-font subshape to
            // its requested height.
            get { return fontType == FontType.Unifont ? unifontInfo.baseUpHeight : shapesInfo.baseUpHeight; }
        }

        /// <summary>
        /// 基线以下高度
        /// </summary>
        public int Down
        {
            // Read from the same record as Up, so both describe the font that Read loaded last.
            get { return fontType == FontType.Unifont ? unifontInfo.baseDownHeight : shapesInfo.baseDownHeight; }
        }

        /// <summary>
        /// 读取SHX文件，按文件头判断字体类型并建立编码索引
        /// </summary>
        public void Read(string path)
        {
            // The whole file is kept because big font index entries address shape bodies by
            // absolute file offset, not by stream position.
            byte[] data = File.ReadAllBytes(path);
            // Clearing every table lets one instance load another file without keeping glyphs or
            // escape ranges from the previous one.
            codes.Clear();
            shapes.Clear();
            escapeCodes.Clear();
            shapesInfo = new ShapesImformatiom();
            unifontInfo = new UnifontImformatiom();

            int start;
            string header = ReadHeader(data, out start);
            // The kind is the second space-separated word of the header, compared
            // case-insensitively; a one-word header gives an empty kind and falls through to the
            // exception.
            string[] words = header.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string kind = words.Length > 1 ? words[1].ToLowerInvariant() : string.Empty;
            // The stream view starts just after the header terminator, so the readers below see
            // the binary fields from offset zero.
            using (var reader = new BinaryReader(new MemoryStream(data, start, data.Length - start)))
            {
                switch (kind)
                {
                    case "shapes":
                        fontType = FontType.Shapes;
                        shapesInfo.header = header;
                        ReadShapes(reader);
                        break;
                    case "bigfont":
                        fontType = FontType.BigFont;
                        shapesInfo.header = header;
                        // Big fonts also get the full array, because their index addresses count
                        // from the start of the file.
                        ReadBigFont(reader, data);
                        break;
                    case "unifont":
                        fontType = FontType.Unifont;
                        unifontInfo.header = header;
                        ReadUnifont(reader);
                        break;
                    default:
                        throw new InvalidDataException("不是SHX字体文件: " + path);
                }
            }
        }

        /// <summary>
        /// 字体中全部字形的编码（不含字体信息形0）
        /// </summary>
        public List<int> GetList()
        {
            // A copy is returned so callers cannot change the internal order list.
            return new List<int>(codes);
        }

        /// <summary>
        /// 编码转为"\uXXXX"形式的Unicode文本；大字体的双字节编码按系统ANSI代码页转换
        /// </summary>
        public string GetCodeValue(int code)
        {
            // Only the low 16 bits are used, so any wider or negative int maps into the 0 to
            // 0xFFFF range.
            int value = code & 0xFFFF;
            if (fontType == FontType.BigFont && IsDoubleByte(value))
            {
                // The high byte goes first as the lead byte, followed by the low byte as the trail
                // byte.
                string text = Encoding.Default.GetString(new[] { (byte)(value >> 8), (byte)value });
                if (text.Length == 1 && text[0] != '\uFFFD' && text[0] != '?')
                {
                    value = text[0];
                }
            }
            return "\\u" + value.ToString("X4");
        }

        /// <summary>
        /// 把一个形转换为笔迹路径：Pairs按顺序为抬笔移动点、落笔画线点与圆弧，Box为笔迹范围
        /// </summary>
        public ResultModelList ReadCode(int code)
        {
            // An unknown code returns no pairs and a zero box rather than failing.
            var result = new ResultModelList();
            var bounds = new List<Point>();
            byte[] bytes;
            if (shapes.TryGetValue(code, out bytes))
            {
                // A fresh state starts each glyph at the origin with scale 1, the pen down and no
                // open path.
                Draw(bytes, new ShapeState(), result, bounds, 0);
            }
            result.Box = GetBox(bounds);
            return result;
        }

        /// <summary>
        /// 点集的XY外包框，空点集为原点
        /// </summary>
        public Box GetBox(List<Point> points)
        {
            if (points == null || points.Count == 0)
            {
                return new Box(0, 0, 0, 0);
            }
            // The sentinels make the first point set all four extremes.
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (var p in points)
            {
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
            }
            return new Box(minX, minY, maxX, maxY);
        }

        #region 文件读取
        /// <summary>
        /// 文件头文本，以0x0D 0x0A 0x1A结束
        /// </summary>
        private static string ReadHeader(byte[] data, out int start)
        {
            // The terminator is searched for only in the first 1024 bytes; the returned text
            // excludes it, and start points to the byte after 0x1A.
            for (int i = 0; i + 2 < data.Length && i < 1024; i++)
            {
                if (data[i] == 0x0D && data[i + 1] == 0x0A && data[i + 2] == 0x1A)
                {
                    start = i + 3;
                    return Encoding.ASCII.GetString(data, 0, i).Trim();
                }
            }
            throw new InvalidDataException("SHX文件头缺失");
        }

        /// <summary>
        /// 小字体：首末编码、形数，索引(编码,长度)，其后按索引顺序为各形（名称\0 + 定义）
        /// </summary>
        private void ReadShapes(BinaryReader reader)
        {
            // The first and last code fields are read only to advance the stream.
            reader.ReadUInt16();
            reader.ReadUInt16();
            int count = reader.ReadUInt16();
            var index = new List<ShapesIndex>();
            for (int i = 0; i < count; i++)
            {
                // Index fields are read as signed and cast back to ushort where used, so codes and
                // lengths above 0x7FFF keep their value.
                index.Add(new ShapesIndex { code = reader.ReadInt16(), length = reader.ReadInt16() });
            }
            foreach (var item in index)
            {
                // Bodies follow the index back to back in index order, so each length must match
                // its body exactly or every later glyph shifts.
                byte[] bytes = reader.ReadBytes((ushort)item.length);
                AddShape((ushort)item.code, SkipName(bytes));
            }
        }

        /// <summary>
        /// 大字体：形数、索引项数、转义码范围，索引(编码,长度,文件地址)
        /// </summary>
        private void ReadBigFont(BinaryReader reader, byte[] data)
        {
            // The first field is read only to advance; count is the number of index entries and
            // ranges the number of escape pairs that follow.
            reader.ReadUInt16();
            int count = reader.ReadUInt16();
            int ranges = reader.ReadUInt16();
            for (int i = 0; i < ranges; i++)
            {
                escapeCodes.Add(new StringCode { begin = reader.ReadInt16(), end = reader.ReadInt16() });
            }
            var index = new List<BigFontIndex>();
            for (int i = 0; i < count; i++)
            {
                index.Add(new BigFontIndex { code = reader.ReadInt16(), length = reader.ReadInt16(), address = reader.ReadInt32() });
            }
            foreach (var item in index)
            {
                // Casting to ushort makes a stored length of 0x8000 or more read as a positive
                // size.
                int length = (ushort)item.length;
                // 空索引项长度为0
                if (length == 0 || item.address < 0 || item.address + length > data.Length)
                {
                    // An entry whose body would reach past the file end is also skipped, so one
                    // bad address drops one glyph instead of throwing.
                    continue;
                }
                byte[] bytes = new byte[length];
                Array.Copy(data, item.address, bytes, 0, length);
                int code = (ushort)item.code;
                // Shape 0 carries an ordinary zero-ended name, while the other shapes may be named
                // by their own code bytes.
                AddShape(code, code == 0 ? SkipName(bytes) : SkipCodeName(code, bytes));
            }
        }

        /// <summary>
        /// Unicode字体：形数（含字体信息）、字体信息，其后每形为编码、长度、名称\0 + 定义
        /// </summary>
        private void ReadUnifont(BinaryReader reader)
        {
            // count includes the info block, which is why the glyph loop below starts at 1.
            int count = reader.ReadInt32();
            int infoLength = reader.ReadUInt16();
            // After its name, the info bytes give the up height, down height, display mode and two
            // flags; missing bytes default to zero or to horizontal only.
            byte[] info = SkipName(reader.ReadBytes(infoLength));
            unifontInfo.baseUpHeight = info.Length > 0 ? info[0] : (byte)0;
            unifontInfo.baseDownHeight = info.Length > 1 ? info[1] : (byte)0;
            unifontInfo.showType = info.Length > 2 ? (FontEnableType)info[2] : FontEnableType.HorizontalOnly;
            unifontInfo.isUnicode = info.Length > 3 ? info[3] : (byte)0;
            unifontInfo.isEnable = info.Length > 4 ? info[4] : (byte)0;
            Stream stream = reader.BaseStream;
            // The loop also stops when fewer than 4 bytes remain, the size of one code and length
            // pair, so a truncated file ends reading early.
            for (int i = 1; i < count && stream.Length - stream.Position >= 4; i++)
            {
                // Unifont codes are read as unsigned 16-bit, so they need no ushort cast before
                // indexing.
                var item = new UnicodeIndex { code = reader.ReadUInt16(), length = reader.ReadInt16() };
                byte[] bytes = reader.ReadBytes((ushort)item.length);
                AddShape(item.code, SkipName(bytes));
            }
        }

        /// <summary>
        /// 形0为字体信息：基线以上高度、基线以下高度、模式；其余形按编码登记
        /// </summary>
        private void AddShape(int code, byte[] bytes)
        {
            // Shape 0 returns before codes.Add, so it is never listed as a glyph.
            if (code == 0)
            {
                shapesInfo.baseUpHeight = bytes.Length > 0 ? bytes[0] : (byte)0;
                shapesInfo.baseDownHeight = bytes.Length > 1 ? bytes[1] : (byte)0;
                return;
            }
            if (!shapes.ContainsKey(code))
            {
                codes.Add(code);
            }
            shapes[code] = bytes;
        }

        /// <summary>
        /// 去掉形开头以\0结束的名称
        /// </summary>
        private static byte[] SkipName(byte[] bytes)
        {
            // Example: bytes 'A', 0, 0x14, 0 give the definition 0x14, 0; with no zero byte the
            // array is returned whole.
            int end = Array.IndexOf(bytes, (byte)0);
            if (end < 0)
            {
                return bytes;
            }
            byte[] rest = new byte[bytes.Length - end - 1];
            Array.Copy(bytes, end + 1, rest, 0, rest.Length);
            return rest;
        }

        /// <summary>
        /// 大字体双字节形以自身编码（高字节、低字节，可带\0）为名称，去掉该名称
        /// </summary>
        private static byte[] SkipCodeName(int code, byte[] bytes)
        {
            // Only codes above 0xFF whose body starts with their own high and low bytes are
            // trimmed; code 0x1234 with body 12 34 00 … drops three bytes, and with 12 34 05 …
            // drops two.
            if (code <= 0xFF || bytes.Length < 2 || bytes[0] != (byte)(code >> 8) || bytes[1] != (byte)code)
            {
                return bytes;
            }
            int skip = bytes.Length > 2 && bytes[2] == 0 ? 3 : 2;
            byte[] rest = new byte[bytes.Length - skip];
            Array.Copy(bytes, skip, rest, 0, rest.Length);
            return rest;
        }

        /// <summary>
        /// 大字体编码的高字节落在转义码范围内时为双字节编码
        /// </summary>
        private bool IsDoubleByte(int code)
        {
            if (code <= 0xFF)
            {
                return false;
            }
            // With no ranges declared, every code above 0xFF counts as double-byte.
            if (escapeCodes.Count == 0)
            {
                return true;
            }
            // Example: code 0x1234 has lead 0x12 and is double-byte if some range covers 0x12,
            // bounds included.
            int lead = code >> 8;
            foreach (var range in escapeCodes)
            {
                if (lead >= (ushort)range.begin && lead <= (ushort)range.end)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 形定义解释
        /// <summary>
        /// 笔的状态：位置、比例、落笔与否、位置栈
        /// </summary>
        private class ShapeState
        {
            /// <summary>
            /// Position is in output units; each move multiplies by Scale before adding.
            /// </summary>
            public double X;
            public double Y;
            public double Scale = 1;
            /// <summary>
            /// The pen starts down, so a vector before any command 2 draws.
            /// </summary>
            public bool PenDown = true;
            /// <summary>
            /// 已输出的路径是否结束在当前位置
            /// </summary>
            public bool Open;
            /// <summary>
            /// Command 5 pushes and 6 pops; subshapes share this stack, so a subshape can pop a
            /// position its parent pushed.
            /// </summary>
            public Stack<double[]> Stack = new Stack<double[]>();
        }

        private static byte At(byte[] bytes, int i)
        {
            // Reads past the end return 0, so truncated operands act as zeros instead of throwing.
            return i < bytes.Length ? bytes[i] : (byte)0;
        }

        private static sbyte SAt(byte[] bytes, int i)
        {
            // Offsets and bulges are signed bytes, so 0xFF reads as -1.
            return unchecked((sbyte)At(bytes, i));
        }

        private void Draw(byte[] bytes, ShapeState state, ResultModelList result, List<Point> bounds, int depth)
        {
            // i always points at the next command byte, and each case consumes exactly its own
            // operands.
            int i = 0;
            while (i < bytes.Length)
            {
                byte cmd = bytes[i++];
                switch (cmd)
                {
                    case 0:
                        // Command 0 ends the glyph even when bytes remain.
                        return;
                    case 1:
                        state.PenDown = true;
                        break;
                    case 2:
                        state.PenDown = false;
                        break;
                    case 3:
                        if (At(bytes, i) != 0)
                        {
                            // A zero divisor leaves the scale unchanged, but the operand byte is
                            // still consumed.
                            state.Scale /= At(bytes, i);
                        }
                        i++;
                        break;
                    case 4:
                        state.Scale *= At(bytes, i++);
                        break;
                    case 5:
                        state.Stack.Push(new[] { state.X, state.Y });
                        break;
                    case 6:
                        // Popping an empty stack is ignored.
                        if (state.Stack.Count > 0)
                        {
                            double[] p = state.Stack.Pop();
                            // Returning to a saved point never draws, whatever the pen state.
                            JumpTo(state, result, p[0], p[1]);
                        }
                        break;
                    case 7:
                        // Subshape returns the index after its operand, whose length depends on
                        // the font type.
                        i = Subshape(bytes, i, state, result, bounds, depth);
                        break;
                    case 8:
                        MoveBy(state, result, bounds, SAt(bytes, i), SAt(bytes, i + 1));
                        i += 2;
                        break;
                    case 9:
                        // Pairs are read until a 0,0 pair, which is then skipped; a list that runs
                        // off the end stops at the last full pair.
                        while (i + 1 < bytes.Length && (bytes[i] != 0 || bytes[i + 1] != 0))
                        {
                            MoveBy(state, result, bounds, SAt(bytes, i), SAt(bytes, i + 1));
                            i += 2;
                        }
                        i += 2;
                        break;
                    case 10:
                        OctantArc(state, result, bounds, At(bytes, i), At(bytes, i + 1));
                        i += 2;
                        break;
                    case 11:
                        FractionalArc(state, result, bounds, bytes, i);
                        i += 5;
                        break;
                    case 12:
                        BulgeArc(state, result, bounds, SAt(bytes, i), SAt(bytes, i + 1), SAt(bytes, i + 2));
                        i += 3;
                        break;
                    case 13:
                        // Triples run until the first two bytes of a triple are both zero, and
                        // those two bytes end the list, so the terminator is shorter than an
                        // entry.
                        while (i + 1 < bytes.Length && (bytes[i] != 0 || bytes[i + 1] != 0))
                        {
                            BulgeArc(state, result, bounds, SAt(bytes, i), SAt(bytes, i + 1), SAt(bytes, i + 2));
                            i += 3;
                        }
                        i += 2;
                        break;
                    case 14:
                        // 仅用于竖排文字的下一条命令，横排时跳过
                        i = SkipCommand(bytes, i);
                        break;
                    default:
                        // Any byte from 15 up is a vector: 0x3C gives length 3 toward entry 12,
                        // which is (0, -1), so a move of (0, -3) times the scale.
                        int length = cmd >> 4;
                        int dir = cmd & 0x0F;
                        MoveBy(state, result, bounds, length * DirX[dir], length * DirY[dir]);
                        break;
                }
            }
        }

        /// <summary>
        /// 子形：小字体1字节编码，Unicode字体2字节编码；大字体1字节编码，或0后接2字节编码、基点X、Y、宽、高
        /// </summary>
        private int Subshape(byte[] bytes, int i, ShapeState state, ResultModelList result, List<Point> bounds, int depth)
        {
            // i is advanced past the operands whether or not the subshape exists, so the parent
            // keeps reading in step.
            int code;
            bool placed = false;
            double baseX = 0, baseY = 0, height = 0;
            if (fontType == FontType.Unifont)
            {
                // Two-byte codes are big-endian, high byte first.
                code = At(bytes, i) << 8 | At(bytes, i + 1);
                i += 2;
            }
            else if (fontType == FontType.BigFont && At(bytes, i) == 0)
            {
                code = At(bytes, i + 1) << 8 | At(bytes, i + 2);
                baseX = SAt(bytes, i + 3);
                baseY = SAt(bytes, i + 4);
                // The height byte drives the temporary scale change below.
                height = At(bytes, i + 6);
                placed = true;
                i += 7;
            }
            else
            {
                code = At(bytes, i++);
            }
            byte[] sub;
            // Past MaxSubshapeDepth, or for an unknown code, nothing is drawn, but reading
            // continues after the operands.
            if (depth >= MaxSubshapeDepth || !shapes.TryGetValue(code, out sub))
            {
                return i;
            }
            if (!placed)
            {
                // An unplaced subshape draws straight from the parent's state, so its position,
                // scale and pen changes carry back to the parent.
                Draw(sub, state, result, bounds, depth + 1);
                return i;
            }
            // 按基点与高度放置子形，画完后恢复位置和比例
            double x = state.X, y = state.Y, scale = state.Scale;
            // The base point is used as an absolute position times the current scale, not as an
            // offset from the current point.
            JumpTo(state, result, baseX * scale, baseY * scale);
            if (Up > 0 && height > 0)
            {
                // Example: Up 8, height 16 and scale 1 give scale 2 while the subshape draws;
                // without a positive Up and height the scale is kept.
                state.Scale = scale * height / Up;
            }
            Draw(sub, state, result, bounds, depth + 1);
            state.Scale = scale;
            JumpTo(state, result, x, y);
            return i;
        }

        /// <summary>
        /// 跳过一条命令，返回下一条命令的位置
        /// </summary>
        private int SkipCommand(byte[] bytes, int i)
        {
            // The operand sizes here must stay in step with Draw and Subshape, or the command
            // after a 14 would be misread.
            byte cmd = At(bytes, i++);
            switch (cmd)
            {
                case 3:
                case 4:
                    return i + 1;
                case 7:
                    if (fontType == FontType.Unifont)
                    {
                        return i + 2;
                    }
                    return fontType == FontType.BigFont && At(bytes, i) == 0 ? i + 7 : i + 1;
                case 8:
                case 10:
                    return i + 2;
                case 9:
                    while (i + 1 < bytes.Length && (bytes[i] != 0 || bytes[i + 1] != 0))
                    {
                        i += 2;
                    }
                    return i + 2;
                case 11:
                    return i + 5;
                case 12:
                    return i + 3;
                case 13:
                    while (i + 1 < bytes.Length && (bytes[i] != 0 || bytes[i + 1] != 0))
                    {
                        i += 3;
                    }
                    return i + 2;
                default:
                    // Commands 0, 1, 2, 5, 6, 14 and vectors have no operands.
                    return i;
            }
        }

        /// <summary>
        /// 相对位移：落笔画线，抬笔移动
        /// </summary>
        private static void MoveBy(ShapeState state, ResultModelList result, List<Point> bounds, double dx, double dy)
        {
            // Deltas are in definition units and scaled here: dx 3 at scale 0.5 moves 1.5.
            double x = state.X + dx * state.Scale;
            double y = state.Y + dy * state.Scale;
            if (state.PenDown)
            {
                // A move entry is added first only if the path does not already end here, then a
                // drawn entry to the end point.
                StartStroke(state, result, bounds);
                Point end = ToPoint(x, y);
                Add(result, new Model { Line = end, WriteDown = true });
                bounds.Add(end);
                state.X = x;
                state.Y = y;
            }
            else
            {
                // With the pen up only a move entry is written and no bounds point is added, so
                // pen-up moves never enlarge the box.
                state.X = x;
                state.Y = y;
                PenUpTo(state, result);
            }
        }

        /// <summary>
        /// 不画线地换到新位置
        /// </summary>
        private static void JumpTo(ShapeState state, ResultModelList result, double x, double y)
        {
            state.X = x;
            state.Y = y;
            if (state.PenDown)
            {
                // No entry is written yet; clearing Open makes the next stroke begin with a move
                // to this point.
                state.Open = false;
            }
            else
            {
                PenUpTo(state, result);
            }
        }

        /// <summary>
        /// 抬笔移动点，连续的抬笔移动只保留最后位置
        /// </summary>
        private static void PenUpTo(ShapeState state, ResultModelList result)
        {
            Point p = ToPoint(state.X, state.Y);
            Model last;
            // PairsIndex - 1 is the key of the last entry added, so a run of pen-up moves
            // collapses into one by setting its point.
            if (result.Pairs.TryGetValue(result.PairsIndex - 1, out last) && !last.WriteDown)
            {
                last.Line = p;
            }
            else
            {
                Add(result, new Model { Line = p, WriteDown = false });
            }
            state.Open = true;
        }

        /// <summary>
        /// 落笔前路径不在当前位置时，先加入移动点
        /// </summary>
        private static void StartStroke(ShapeState state, ResultModelList result, List<Point> bounds)
        {
            // The start point joins the bounds even when the path is already open, so each
            // stroke's start is counted.
            if (!state.Open)
            {
                PenUpTo(state, result);
            }
            bounds.Add(ToPoint(state.X, state.Y));
        }

        private static void Add(ResultModelList result, Model model)
        {
            // Keys run consecutively from the result's current PairsIndex, which keeps the drawing
            // order.
            result.Pairs.Add(result.PairsIndex++, model);
        }

        private static Point ToPoint(double x, double y)
        {
            return new Point(x, y, 0, 6);
        }

        /// <summary>
        /// 八分圆弧：半径字节，方向字节(符号位为顺时针，高3位起始八分位，低3位八分位数，0为整圆)
        /// </summary>
        private static void OctantArc(ShapeState state, ResultModelList result, List<Point> bounds, byte radius, byte spec)
        {
            // Example: spec 0x43 is counterclockwise, starts at octant 4 (angle π) and spans three
            // octants, ending at 7π/4; low bits 0 span all eight octants as a full circle.
            bool clockwise = (spec & 0x80) != 0;
            int startOctant = (spec >> 4) & 7;
            int octants = spec & 7;
            if (octants == 0)
            {
                octants = 8;
            }
            double start = startOctant * Math.PI / 4;
            double sweep = octants * Math.PI / 4 * (clockwise ? -1 : 1);
            // The radius byte is in definition units and is scaled here; Arc derives the center so
            // that the current point sits at the start angle.
            Arc(state, result, bounds, radius * state.Scale, start, start + sweep, clockwise);
        }

        /// <summary>
        /// 分数圆弧：起始偏移、结束偏移(以1/256八分位计)、半径高低字节、方向字节
        /// </summary>
        private static void FractionalArc(ShapeState state, ResultModelList result, List<Point> bounds, byte[] bytes, int i)
        {
            // Both offsets count in 1/256 of an octant.
            int startOffset = At(bytes, i);
            int endOffset = At(bytes, i + 1);
            double radius = (At(bytes, i + 2) << 8 | At(bytes, i + 3)) * state.Scale;
            byte spec = At(bytes, i + 4);
            bool clockwise = (spec & 0x80) != 0;
            int startOctant = (spec >> 4) & 7;
            int octants = spec & 7;
            if (octants == 0)
            {
                octants = 8;
            }
            double sign = clockwise ? -1 : 1;
            double octant = Math.PI / 4;
            // Offsets follow the arc's direction, so a start offset on a clockwise arc lowers the
            // start angle.
            double start = startOctant * octant + sign * startOffset * octant / 256;
            // 有结束偏移时，结束角在最后一个八分位内
            double end = endOffset == 0
                ? startOctant * octant + sign * octants * octant
                : startOctant * octant + sign * ((octants - 1) * octant + endOffset * octant / 256);
            Arc(state, result, bounds, radius, start, end, clockwise);
        }

        /// <summary>
        /// 凸度圆弧：X、Y位移与凸度(-127~127，负为顺时针，0为直线)
        /// </summary>
        private static void BulgeArc(ShapeState state, ResultModelList result, List<Point> bounds, sbyte dx, sbyte dy, sbyte bulge)
        {
            // A zero bulge is a straight move, drawn or not according to the pen.
            if (bulge == 0)
            {
                MoveBy(state, result, bounds, dx, dy);
                return;
            }
            double cx = dx * state.Scale, cy = dy * state.Scale;
            double chord = Math.Sqrt(cx * cx + cy * cy);
            if (chord == 0)
            {
                // A zero-length chord draws nothing and leaves the position unchanged.
                return;
            }
            // Bulge is mapped to -1..1, where ±127 is a semicircle: dx 10, dy 0, bulge 127 gives b
            // = 1, offset 0, center at the chord midpoint (5, 0), radius 5, and a sweep of π from
            // start angle π.
            double b = bulge / 127.0;
            // 圆心在弦中点的左法线方向上，距离为 chord/2 * (1-b²)/(2b)
            double offset = chord / 2 * (1 - b * b) / (2 * b);
            double centerX = state.X + cx / 2 - cy / chord * offset;
            double centerY = state.Y + cy / 2 + cx / chord * offset;
            double radius = chord / 2 * (1 + b * b) / (2 * Math.Abs(b));
            double start = Math.Atan2(state.Y - centerY, state.X - centerX);
            // The sweep is four times the arctangent of b, so its sign sets the direction, and b <
            // 0 is passed as clockwise.
            double sweep = 4 * Math.Atan(b);
            ArcAround(state, result, bounds, centerX, centerY, radius, start, start + sweep, b < 0);
        }

        /// <summary>
        /// 当前点位于圆上start角处的圆弧
        /// </summary>
        private static void Arc(ShapeState state, ResultModelList result, List<Point> bounds, double radius, double start, double end, bool clockwise)
        {
            // The center is chosen so that the current point lies on the circle at the start
            // angle.
            double centerX = state.X - radius * Math.Cos(start);
            double centerY = state.Y - radius * Math.Sin(start);
            ArcAround(state, result, bounds, centerX, centerY, radius, start, end, clockwise);
        }

        /// <summary>
        /// 落笔输出EllipseCurve（角度为弧度），抬笔只移动到圆弧终点
        /// </summary>
        private static void ArcAround(ShapeState state, ResultModelList result, List<Point> bounds, double centerX, double centerY, double radius, double start, double end, bool clockwise)
        {
            double endX = centerX + radius * Math.Cos(end);
            double endY = centerY + radius * Math.Sin(end);
            // With the pen up, only the end position is recorded, as a move.
            if (!state.PenDown)
            {
                state.X = endX;
                state.Y = endY;
                PenUpTo(state, result);
                return;
            }
            StartStroke(state, result, bounds);
            Point endPoint = ToPoint(endX, endY);
            // The entry holds both the end point and the arc geometry; angles stay in radians as
            // given, so a clockwise arc has its end below its start, and Aclockwise is 1 for
            // clockwise.
            Add(result, new Model
            {
                Line = endPoint,
                WriteDown = true,
                EllipseCurve = new EllipseCurve
                {
                    Center = ToPoint(centerX, centerY),
                    Radius = (float)Math.Round(radius, 6),
                    Startangle = Math.Round(start, 6),
                    Endangle = Math.Round(end, 6),
                    Aclockwise = clockwise ? 1 : 0,
                    Arotation = 0
                }
            });
            bounds.Add(endPoint);
            // 圆弧经过的象限点计入范围
            double from = Math.Min(start, end), to = Math.Max(start, end);
            // Every multiple of π/2 from the lower angle up to, but not including, the higher is
            // added; start π and end 2π add the angles π and 3π/2.
            for (double a = Math.Ceiling(from / (Math.PI / 2)) * (Math.PI / 2); a < to; a += Math.PI / 2)
            {
                bounds.Add(ToPoint(centerX + radius * Math.Cos(a), centerY + radius * Math.Sin(a)));
            }
            state.X = endX;
            state.Y = endY;
            // Open marks that the path now ends at the arc's end point, so a following stroke
            // continues without a move.
            state.Open = true;
        }
        #endregion
    }
}
