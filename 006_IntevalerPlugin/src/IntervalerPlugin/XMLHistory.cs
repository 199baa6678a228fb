/*
 * Saves and loads the robot's two lists as XML files in a RiskMan folder under the shared
 * documents folder, creating the folder on demand. The file name argument also selects the element
 * type, so only the two FILENAME constants do anything. Loading never throws for a missing or
 * malformed file, and saving logs failures instead of throwing.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using System.Collections.ObjectModel;
using IntervalerPlugin.Model;
using System.Collections.Generic;

namespace IntervalerPlugin
{
    public class XMLHistory
    {
        /// <summary>
        /// Names start with a backslash because they are appended directly to the folder path.
        /// </summary>
        public static string FILENAME_TABLEITEMS = "\\IntervalItems.xml";
        public static string FILENAME_LOGICITEMS = "\\IntervalLogicItems.xml";


        public static object GetXmlData(string filename)
        {

            string filepath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments) + "\\RiskMan";
            if (!Directory.Exists(filepath)) { DirectoryInfo mainDir = new DirectoryInfo(filepath); mainDir.Create(); }


            // Any name other than the two constants falls through to the final else and returns
            // null.
            if (filename == FILENAME_TABLEITEMS)
            {
                try
                {
                    XmlSerializer xmlFormat = new XmlSerializer(typeof(List<TableItem>));
                    using (StreamReader myReader = new StreamReader(filepath + filename))
                    {
                        var Items_out = (List<TableItem>)xmlFormat.Deserialize(myReader);
                        ObservableCollection<TableItem> Items = new ObservableCollection<TableItem>();

                        // IsRun is reset on every loaded row, so a reloaded table never comes back
                        // already running.
                        for (int i = 0; i < Items_out.Count; i++)
                        {
                            Items_out[i].IsRun = false;
                            Items.Add(Items_out[i]);
                        }
                        return Items;
                    }
                }
                catch (Exception)
                {
                    // Any read or deserialize error, including a first run with no file yet, gives
                    // an empty collection.
                    return new ObservableCollection<TableItem>();
                }
            }
            else if (filename == FILENAME_LOGICITEMS)
            {
                try
                {
                    XmlSerializer xmlFormat = new XmlSerializer(typeof(List<LogicItem>));
                    using (StreamReader myReader = new StreamReader(filepath + filename))
                    {
                        return (List<LogicItem>)xmlFormat.Deserialize(myReader);
                    }
                }
                catch (Exception)
                {
                    return new List<LogicItem>();
                }
            }
            else return null;

        }

        /// <summary>
        /// List must match the type the file name implies; it is serialized as
        /// ObservableCollection&lt;TableItem&gt; or List&lt;LogicItem&gt;.
        /// </summary>
        public static void SetXmlData(string filename, object List)
        {
            string filepath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments) + "\\RiskMan";
            if (!Directory.Exists(filepath)) { DirectoryInfo mainDir = new DirectoryInfo(filepath); mainDir.Create(); }

            if (filename == FILENAME_TABLEITEMS)
            {
                try
                {
                    XmlSerializer xmlFormat = new XmlSerializer(typeof(ObservableCollection<TableItem>));
                    // StreamWriter without append mode overwrites the previous file on each save.
                    using (StreamWriter myWriter = new StreamWriter(filepath + filename))
                    {
                        xmlFormat.Serialize(myWriter, List);
                    }

                }
                catch (Exception ex) { TheControllerRisk.Settings.Config.SetLog(ex.ToString());}
            }


            if (filename == FILENAME_LOGICITEMS)
            {
                try
                {
                    XmlSerializer xmlFormat = new XmlSerializer(typeof(List<LogicItem>));
                    using (StreamWriter myWriter = new StreamWriter(filepath + filename))
                    {
                        xmlFormat.Serialize(myWriter, List);
                    }

                }
                catch (Exception ex) { TheControllerRisk.Settings.Config.SetLog(ex.ToString()); }
            }

        }
    }
}
