/*
 * Thin static forwarders: one writes a FileContent's content to its filePath through FileHelp's
 * overwriting writer, the other passes command texts to GenerateCadSqlDB.AddCommandTextDB.
 */
using CadModelLib.CadModel;
using System.Collections.Generic;

namespace accoreconsole
{
    //负责执行并行写文件的线程
    public class GenerateMultithreading
    {
        //写json文件
        public static void ThreadGeneratingJsonFile(FileContent file)
        {
            FileHelp.FileWriteLine(file.content, file.filePath);
        }


        public static void ThreadGeneratingDB(List<string> commandTexts)
        {
            GenerateCadSqlDB.AddCommandTextDB(commandTexts);
        }
    }
}
