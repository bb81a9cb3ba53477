/*
 * Result record holding a code, its message, an untyped data payload and a bf226bd314 string.
 */
namespace CadModelLib.CadModel
{
    public class VerifyResultModel
    {
        public string Code { get; set; }
        public string CodeMsg { get; set; }
        public object Datas { get; set; }
        public string bf226bd314 { get; set; }
    }
}
