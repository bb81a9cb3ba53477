/*
 * Internal record for one tree row: Id, Glid, PGlid, Level, Name, ExternalId, Groupname and
 * ModelName. Each member is a plain get/set over its field, so nothing here checks that the ids or
 * Level agree with each other.
 */
namespace CadModelLib.CadModel.EntityAttribute
{
    class CADmodel_tree
    {
        private int _id;
        private string _glid;
        private string _pGlid;
        private int _level;
        private string _name;
        private string _externalId;
        private string _groupname;
        private string _modelName;

        public int Id { get => _id; set => _id = value; }
        public string Glid { get => _glid; set => _glid = value; }
        public string PGlid { get => _pGlid; set => _pGlid = value; }
        public int Level { get => _level; set => _level = value; }
        public string Name { get => _name; set => _name = value; }
        public string ExternalId { get => _externalId; set => _externalId = value; }
        public string Groupname { get => _groupname; set => _groupname = value; }
        public string ModelName { get => _modelName; set => _modelName = value; }
    }
}
