/*
 * Loads integer export options and a family name from a JSON file into a Config object. A missing
 * file yields null rather than an exception.
 */
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace accoreconsole
{
    public class ConfigTools
    {
        /// <summary>
        /// The text is read as UTF-8 and handed to Newtonsoft.Json, which maps JSON properties onto
        /// Config by name.
        /// </summary>
        public static Config GetConfigModel(string configPath)
        {
            //读取JSON文件
            if (File.Exists(configPath))
            {
                string body = File.ReadAllText(configPath, Encoding.UTF8);
                return JsonConvert.DeserializeObject<Config>(body);

            }
            else
            {
                return null;
            }
        }
    }
    public class Config
    {
        /// <summary>
        /// Properties absent from the JSON keep these initial values, so -1 lets callers tell an
        /// unset option apart from an explicit 0.
        /// </summary>
        public int style { get; set; } = -1;
        public int zGrid { get; set; } = -1;
        public int viewStyle { get; set; } = -1;
        public int drawing { get; set; } = -1;
        /// <summary>
        /// EngineType has no initializer, so it defaults to 0 when the JSON omits it.
        /// </summary>
        public int EngineType { get; set; }
        public int accuracy { get; set; } = -1;
        public int parametric { get; set; } = -1;
        /// <summary>
        /// 族名称
        /// </summary>
        public string familyName { get; set; } = "";
        public int writetype { get; set; } = -1;
        public int locationType { get; set; } = -1;
        public int vertexNormal { get; set; } = -1;
        public int isExportLines { get; set; } = -1;
        public int HiddenImportCategories { get; set; } = -1;

        public int cadGenerateDBText { get; set; }= 0;
        public int cadGenerateHatchBorder { get; set; }= 0;

    }
}
