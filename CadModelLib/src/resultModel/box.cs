using CadModelLib.CadModel.Common;
using System;

namespace CadModelLib.CadModel.resultModel
{
    /// <summary>
    /// 包围盒
    /// </summary>
    public class box
    {
        private Int32 id;
        /// <summary>
        /// Stays null until assigned. An entry with no coordinates serializes Box as null.
        /// </summary>
        private Common.Box _Box;

        /// <summary>
        /// （O）包围盒数量
        /// </summary>
        public Int32 Id { get => id; set => id = value; }
        /// <summary>
        ///  包围盒坐标
        /// </summary>
        public Common.Box Box { get => _Box; set => _Box = value; }
    }
}
