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
        public static string FILENAME_TABLEITEMS = "\\TableItems.xml";
        public static object GetXmlData(string filename)
        {
            var curFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\RiskMan";
            if (!Directory.Exists(curFile))
            {
                DirectoryInfo dir = new DirectoryInfo(curFile);
                dir.Create();
            }
            if (filename == FILENAME_TABLEITEMS)
            {
                try
                {
                    XmlSerializer ser2 = new XmlSerializer(typeof(System.Collections.Generic.List<QuavaBex.Models.TableItem>));
                    using (StreamReader sr2 = new StreamReader(curFile + filename))
                    using (XmlReader xr2 = XmlReader.Create(sr2, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
                    {
                        List<TableItem> liststart = new List<TableItem>();
                        liststart = (List<TableItem>)ser2.Deserialize(xr2);
                        var listStop = new System.Collections.ObjectModel.ObservableCollection<TableItem>();
                        for (int i = 0; i < liststart.Count; i++)
                        {
                            liststart[i].isRun = false;
                            listStop.Add(liststart[i]);
                        } 
                        return (object)listStop;
                    }
                }
                catch (Exception e)
                {
                    return (object)new System.Collections.ObjectModel.ObservableCollection<TableItem>();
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
                    XmlSerializer ser2 = new XmlSerializer(typeof(System.Collections.ObjectModel.ObservableCollection<QuavaBex.Models.TableItem>));
                    using (StreamWriter sw2 = new StreamWriter(curFile + filename))
                    {
                        ser2.Serialize(sw2, List);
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
