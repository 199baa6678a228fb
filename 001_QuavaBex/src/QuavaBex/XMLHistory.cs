/*
 * Loads and saves the level rows as XML in a "RiskMan" folder under the shared Documents
 * directory, creating the folder if needed. Only FILENAME_TABLEITEMS is handled: loading returns
 * an ObservableCollection of rows with isRun cleared, and saving serializes the collection it is
 * given. Load errors produce an empty collection, and save errors are logged.
 */
using QuavaBex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using TheControllerRisk;
using TheControllerRisk.Settings;
namespace QuavaBex
{
    public class XMLHistory
    {
        /// <summary>
        /// The leading backslash lets the name be appended directly to the folder path.
        /// </summary>
        public static string FILENAME_TABLEITEMS = "\\TableItems.xml";
        public static object GetXmlData(string filename)
        {
            var curFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\RiskMan";
            if (!Directory.Exists(curFile))
            {
                DirectoryInfo dir = new DirectoryInfo(curFile);
                dir.Create();
            }
            // Any other name falls through and returns null.
            if (filename == FILENAME_TABLEITEMS)
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(List<TableItem>));
                    using (StreamReader sr = new StreamReader(curFile + filename))
                    using (XmlReader xr = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
                    {
                        var liststart = (List<TableItem>)ser.Deserialize(xr);
                        var listStop = new System.Collections.ObjectModel.ObservableCollection<TableItem>();
                        for (int i = 0; i < liststart.Count; i++)
                        {
                            // Every loaded row starts stopped, so trading resumes only after the
                            // Run button is pressed.
                            liststart[i].isRun = false;
                            listStop.Add(liststart[i]);
                        } 
                        return listStop;
                    }
                }
                catch (Exception e)
                {
                    // A missing or unreadable file gives an empty list instead of an exception.
                    return new System.Collections.ObjectModel.ObservableCollection<TableItem>();
                }
            }
            return null;
        }
        public static void SetXmlData(string filename, object List)
        {
            var curFile = Environment.GetFolderPath(
                System.Environment.SpecialFolder.CommonDocuments) + @"\RiskMan";
            if (!Directory.Exists(curFile))
            {
                DirectoryInfo dir = new DirectoryInfo(curFile);
                dir.Create();
            }
            if (filename == FILENAME_TABLEITEMS)
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(System.Collections.ObjectModel.ObservableCollection<TableItem>));
                    using (StreamWriter sw = new StreamWriter(curFile + filename))
                    {
                        ser.Serialize(sw, List);
                    }
                }
                catch (Exception e)
                { 
                    Config.SetLog(e+"");
                }
            }
        }
    }
}
