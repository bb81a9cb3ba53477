/*
 * Models landscaping data. A LandscapeCollection holds a list of Tree items plus an INSUNITS
 * value; each Tree carries a handle, a position point, a scale point and a type string; and a
 * Grass holds a handle, a type, a density, a height and a list of boundary points. No JSON
 * attributes appear here, so serialized names follow the property names, with the Tree type field
 * exposed as TreeType.
 */
using CadModelLib.CadModel.Common;
using System.Collections.Generic;

namespace CadModelLib.CadModel.GreeningAndLandscape
{
    /// <summary>
    /// 园林绿化
    /// </summary>
    public class LandscapeCollection
    {
        /// <summary>
        /// Starts as an empty list, so Tree is non-null on a new collection.
        /// </summary>
        private List<Tree> _Tree = new List<Tree>();
        private double _INSUNITS;
        public List<Tree> Tree { get => _Tree; set => _Tree = value; }
        public double INSUNITS { get => _INSUNITS; set => _INSUNITS = value; }
    }

    /// <summary>
    /// 植物
    /// </summary>
    public class Tree
    {
        private string _Handle;
        private string _Type;
        private Point _postion;
        private Point _scale;
        /// <summary>
        /// handle唯一值
        /// </summary>
        public string Handle { get => _Handle; set => _Handle = value; }

        /// <summary>
        /// 坐标
        /// </summary>
        public Point Postion { get => _postion; set => _postion = value; }

        /// <summary>
        /// 缩放比例
        /// </summary>
        public Point Scale { get => _scale; set => _scale = value; }

        /// <summary>
        /// 类型
        /// </summary>
        public string TreeType { get => _Type; set => _Type = value; }
    }

    /// <summary>
    /// 草
    /// </summary>
    public class Grass
    {
        private string _Handle;
        private string _GrassType;
        /// <summary>
        /// Density and height are held as strings, so any numeric use needs parsing by the caller.
        /// </summary>
        private string _density;
        private string _height;
        /// <summary>
        /// Bounds starts as an empty list, so it is non-null on a new Grass.
        /// </summary>
        private List<Point> _bounds = new List<Point>();

        /// <summary>
        /// hanle唯一值
        /// </summary>
        public string Handle { get => _Handle; set => _Handle = value; }

        /// <summary>
        /// 类型
        /// </summary>
        public string GrassType { get => _GrassType; set => _GrassType = value; }

        /// <summary>
        /// 密度1 2 3
        /// </summary>
        public string Density { get => _density; set => _density = value; }

        /// <summary>
        /// 高度
        /// </summary>
        public string Height { get => _height; set => _height = value; }

        /// <summary>
        /// 坐标集合
        /// </summary>
        public List<Point> Bounds { get => _bounds; set => _bounds = value; }

    }

    /// <summary>
    /// 水类型
    /// </summary>
    public class Water
    {


    }
}
