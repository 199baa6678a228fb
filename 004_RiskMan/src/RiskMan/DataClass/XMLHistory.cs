/*
 * Stores the main window's open documents as a list of strings in Window.xml, inside a RiskMan
 * folder under the shared documents directory. Only FILENAME_WINDOW is handled: any other name
 * reads as null and is not written. Any read failure, including a missing file, yields an empty
 * list, while a write failure is logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace RiskMan.DataClass
{
    /// <summary>
    /// Открытые документы главного окна (XML в папке RiskMan общих документов)
    /// </summary>
    public class XMLHistory
    {
        public static string FILENAME_WINDOW = "Window.xml";

        /// <summary>
        /// Ensures the folder exists on every access. CreateDirectory is a no-op when it is already
        /// there.
        /// </summary>
        private static string Folder
        {
            get
            {
                var curFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "RiskMan");
                Directory.CreateDirectory(curFile);
                return curFile;
            }
        }

        public static object GetXmlData(string filename)
        {
            if (filename == FILENAME_WINDOW)
            {
                try
                {
                    var ser = new XmlSerializer(typeof(List<string>));
                    // DTD processing is prohibited, so a file containing a DTD fails to read and
                    // the caller gets an empty list.
                    using (var sr = new StreamReader(Path.Combine(Folder, filename)))
                    using (var xr = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
                    {
                        return ser.Deserialize(xr);
                    }
                }
                catch (Exception)
                {
                    return new List<string>();
                }
            }
            return null;
        }

        public static void SetXmlData(string filename, object list)
        {
            if (filename == FILENAME_WINDOW)
            {
                try
                {
                    var ser = new XmlSerializer(typeof(List<string>));
                    // StreamWriter overwrites the previous file.
                    using (var sw = new StreamWriter(Path.Combine(Folder, filename)))
                    {
                        // The serializer expects List<string>. Any other type throws, and the
                        // exception is only logged.
                        ser.Serialize(sw, list);
                    }
                }
                catch (Exception e)
                {
                    Config.cfg.SetLog(e + "");
                }
            }
        }
    }
}
