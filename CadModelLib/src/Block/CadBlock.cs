/*
 * A named block holding a CadEntityList; it is marked Serializable, and both fields start null
 * because they have no initializers.
 */
using CadModelLib.CadModel.Entity;
using System;

namespace CadModelLib.CadModel.Block
{
    /// <summary>
    /// 图块信息
    /// </summary>
    [Serializable]
    public class CadBlock
    {
        private CadEntityList entities;
        private string name;     
       public CadEntityList Entities { get => entities; set => entities = value; }
        public string Name { get => name; set => name = value; }
    }
}
