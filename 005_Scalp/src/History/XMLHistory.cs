/*
 * Loads and saves the scalping panel's settings as XML files in a RiskMan folder under the shared
 * documents directory. The file name picks the serialized type: FILENAME_CODELIST maps to
 * CodeSettingsItems, and every other name maps to VolumeItems. Reading never throws, because any
 * failure returns a new empty instance of the chosen type, and writing logs its failures.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using ScalpIxmevio.Models;

namespace History
{
    /// <summary>
    /// Настройки скальперской панели в XML (папка RiskMan общих документов)
    /// </summary>
    public class XMLHistory
    {
        public static string FILENAME_CODELIST = "ScalpCodeItems.xml";
        public static string FILENAME_VOLUMELIST = "ScalpVolumeItems.xml";

        private static string Folder
        {
            get
            {
                var curFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "RiskMan");
                Directory.CreateDirectory(curFile);
                return curFile;
            }
        }

        private static Type TypeOf(string filename)
        {
            // Any name other than the code list, not only FILENAME_VOLUMELIST, is treated as a
            // volume file.
            return filename == FILENAME_CODELIST ? typeof(CodeSettingsItems) : typeof(VolumeItems);
        }

        /// <summary>Список из файла; нет файла или он испорчен - пустой список</summary>
        public static object GetXmlData(string filename)
        {
            try
            {
                // DTD processing is prohibited, so a file with a DTD falls through to the empty
                // default.
                using (var sr = new StreamReader(Path.Combine(Folder, filename)))
                using (var xr = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
                    return new XmlSerializer(TypeOf(filename)).Deserialize(xr);
            }
            catch (Exception)
            {
                // Both possible types have a public parameterless constructor, which Activator
                // needs.
                return Activator.CreateInstance(TypeOf(filename));
            }
        }

        public static void SetXmlData(string filename, object list)
        {
            try
            {
                // The existing file is overwritten. The object must match the type TypeOf picks,
                // or the serializer throws and the error is logged.
                using (var sw = new StreamWriter(Path.Combine(Folder, filename)))
                    new XmlSerializer(TypeOf(filename)).Serialize(sw, list);
            }
            catch (Exception e)
            {
                Settings.cfg.SetLog(e + "");
            }
        }
    }
}
