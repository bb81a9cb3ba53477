/*
 * Flat record of one named property value, identified by Id, Glid and ExternalId and grouped by
 * model name and group name.
 */
namespace CadModelLib.CadModel.EntityAttribute
{
    public class CADmodel_property
    {
        private int id;
        private string glid;
        private string externalId;
        private string propertyname;
        private string value;
        private string modelName;
        private string groupname;

        public int Id { get => id; set => id = value; }
        public string Glid { get => glid; set => glid = value; }
        public string ExternalId { get => externalId; set => externalId = value; }
        public string Propertyname { get => propertyname; set => propertyname = value; }
        /// <summary>
        /// The getter reads the field because value names a parameter only inside a setter; the
        /// setter needs this.value because its parameter hides the field.
        /// </summary>
        public string Value { get => value; set => this.value = value; }
        public string ModelName { get => modelName; set => modelName = value; }
        public string Groupname { get => groupname; set => groupname = value; }
    }
}
