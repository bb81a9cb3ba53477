/*
 * Gathers entities of each supported type into one JSON root: one list per type under a short key
 * such as "CEL" or "CEA", plus viewport lists grouped in a dictionary. Every collection starts
 * empty, so a fresh instance writes empty arrays and an empty object, and Newtonsoft's default
 * creation handling fills these existing instances when reading. The setters accept any list,
 * including null, so code that replaces a list and later enumerates it must not leave it null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CadModelLib.CadModel.Entity
{
    [Serializable]
    public class CadEntityList
    {
        /// <summary>
        /// Viewports are grouped under a string key with the default case-sensitive comparer, so
        /// keys differing only in case are separate entries.
        /// </summary>
        [JsonProperty("CEVP")]
        public Dictionary<string, List<CadEntityByViewPort>> LayOutsByViewPort { get; set; } = new Dictionary<string, List<CadEntityByViewPort>>();

        /// <summary>
        /// Keys in this class must stay distinct: Newtonsoft throws while building the contract
        /// when two members map to the same JSON name, such as a second "CEPL".
        /// </summary>
        [JsonProperty("CEL")]
        public List<CadEntityByLine> CadEntityByLine
        {
            get { return _cadEntityByLine; }
            set { _cadEntityByLine = value; }
        }

        [JsonProperty("CEB")]
        public List<CadEntityByBlockReference> CadEntityByBlockReferences
        {
            get { return _cadEntityByBlockReferences; }
            set { _cadEntityByBlockReferences = value; }
        }

        [JsonProperty("CEA")]
        public List<CadEntityByArc> CadEntityByArcs
        {
            get { return _cadEntityByArcs; }
            set { _cadEntityByArcs = value; }
        }

        [JsonProperty("CET")]
        public List<CadEntityByText> CadEntityByTexts
        {
            get { return _cadEntityByTexts; }
            set { _cadEntityByTexts = value; }
        }

        [JsonProperty("CEE")]
        public List<CadEntityByEllipse> CadEntityByEllipses
        {
            get { return _cadEntityByEllipses; }
            set { _cadEntityByEllipses = value; }
        }

        [JsonProperty("CEH")]
        public List<CadEntityByHatch> CadEntityByHatches
        {
            get { return cadEntityByHatches; }
            set { cadEntityByHatches = value; }
        }
        [JsonProperty("CEPL")]
        public List<CadEntityByPolyline> CadEntityByPolylines
        {
            get { return _cadEntityByPolylines; }
            set { _cadEntityByPolylines = value; }
        }

        [JsonProperty("CES")]
        public List<CadEntityBySolid> CadEntityBySolids
        {
            get { return _CadEntityBySolids; }
            set { _CadEntityBySolids = value; }
        }

        [JsonProperty("CESPL")]
        public List<CadEntityBySpline> CadEntityBySpline
        {
            get { return _CadEntityBySpline; }
            set { _CadEntityBySpline = value; }
        }
        /// <summary>
        /// The 3D list uses "CEPL3D", distinct from the 2D "CEPL", so both polyline kinds are kept
        /// in separate arrays.
        /// </summary>
        [JsonProperty("CEPL3D")]
        public List<CadEntityByPolyline3d> CadEntityByPolyline3ds
        {
            get { return _cadEntityByPolyline3ds; }
            set { _cadEntityByPolyline3ds = value; }
        }
        #region

        //实体集合
        private List<CadEntityByLine> _cadEntityByLine = new List<CadEntityByLine>();

        /// <summary>
        /// These fields back the properties above; field initializers run before any constructor,
        /// so their placement after the properties does not matter.
        /// </summary>
        private List<CadEntityByBlockReference> _cadEntityByBlockReferences = new List<CadEntityByBlockReference>();
        private List<CadEntityByArc> _cadEntityByArcs = new List<CadEntityByArc>();
        private List<CadEntityByText> _cadEntityByTexts = new List<CadEntityByText>();
        private List<CadEntityByEllipse> _cadEntityByEllipses = new List<CadEntityByEllipse>();
        private List<CadEntityByPolyline> _cadEntityByPolylines = new List<CadEntityByPolyline>();
        private List<CadEntityByPolyline3d> _cadEntityByPolyline3ds = new List<CadEntityByPolyline3d>();
        private List<CadEntityByHatch> cadEntityByHatches = new List<CadEntityByHatch>();
        private List<CadEntityBySolid> _CadEntityBySolids = new List<CadEntityBySolid>();
        private List<CadEntityBySpline> _CadEntityBySpline = new List<CadEntityBySpline>();
        #endregion
    }
}
