/*
 * Accumulates geometry results: point lists, elliptic curves, integer-keyed maps of lines,
 * ellipses and Model steps, and a bounding box.
 */
using CadModelLib.CadModel.Common;
using System;
using System.Collections.Generic;

namespace CadModelLib.CadModel.Font
{
    public class ResultModelList
    {
        /// <summary>
        /// Every collection here starts empty rather than null, so callers can add to it directly;
        /// box has no initializer and stays null until set.
        /// </summary>
        private List<List<Point>> points = new List<List<Point>>();

        private List<EllipseCurve> ellipseCurves = new List<EllipseCurve>();

        private Box box;

        /// <summary>
        /// PairsIndex, polys and PointList are public fields rather than properties, so callers
        /// read and write them directly, not through accessors.
        /// </summary>
        public Int32 PairsIndex;

        public List<EllipseCurve> EllipseCurves { get => ellipseCurves; set => ellipseCurves = value; }
        public List<List<Point>> Points { get => points; set => points = value; }

        public Dictionary<Int32, List<List<Point>>> DicLines { get => dicLines; set => dicLines = value; }
        public Dictionary<Int32, List<EllipseCurve>> DicEllipse { get => dicEllipse; set => dicEllipse = value; }

        public Dictionary<Int32, Model> Pairs { get => pairs; set => pairs = value; }
        public Box Box { get => box; set => box = value; }
        private Dictionary<Int32, List<List<Point>>> dicLines = new Dictionary<Int32, List<List<Point>>>();
        private Dictionary<Int32, List<EllipseCurve>> dicEllipse = new Dictionary<Int32, List<EllipseCurve>>();
        private Dictionary<Int32, Model> pairs = new Dictionary<Int32, Model>();
        public List<List<Point>> polys = new List<List<Point>>();

        public List<Point> PointList = new List<Point>();
    }
}
