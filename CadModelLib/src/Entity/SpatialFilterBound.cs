/*
 * Serializable clip boundary: a point list written to JSON under "CBP" that starts empty, plus an
 * Inverted value stored as an int.
 */
using CadModelLib.CadModel.Common;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace CadModelLib.CadModel.Entity
{
    [Serializable]
    public class SpatialFilterBound
    {
        private List<Point> points = new List<Point>();
        private int _Inverted;
        [JsonProperty("CBP")]
        public List<Point> ClipBoundaryPoint { get => points; set => points= value; }
        public int Inverted { get => _Inverted; set => _Inverted = value; }
    }
}
