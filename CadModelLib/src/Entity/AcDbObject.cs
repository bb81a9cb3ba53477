/*
 * Base identity record that AcDbEntity, and through it AcDbCurve, inherit. It writes a handle and
 * an owner handle as H and OH and a 64-bit DexId as DI, and keeps the class and entity names out
 * of JSON.
 */
using System;

namespace CadModelLib.CadModel.Entity
{
    public class AcDbObject
    {
        #region Private Variables

        private string _ClassName;

        private string _EntityName;

        private string _Handle;

        private string ownerHandle;
        #endregion

        #region Properties

        /// <summary>
        /// ClassName and EntityName are JsonIgnore, so they never leave memory.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string ClassName { get => _ClassName; set => _ClassName = value; }

        [Newtonsoft.Json.JsonIgnore]
        public string EntityName { get => _EntityName; set => _EntityName = value; }

        [Newtonsoft.Json.JsonProperty("H")]
        public string Handle { get => _Handle; set => _Handle = value; }

        [Newtonsoft.Json.JsonProperty("OH")]
        public string OwnerHandle { get => ownerHandle; set => ownerHandle = value; }
        /// <summary>
        /// objectId值
        /// </summary>
        [Newtonsoft.Json.JsonProperty("DI")]
        public Int64 DexId { set; get; }
        #endregion
    }
}
