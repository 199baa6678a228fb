/*
 * Reads and writes the list of level-two items as XML in a RiskMan folder under the shared
 * documents directory, and creates that folder on each call. Both methods act only when the file
 * name equals FILENAME_L2ITEMS. For any other name, reading returns null and writing does nothing.
 * Reading rebuilds the items into an ObservableCollection and resets each item's run flag and mode
 * list before handing it out. If reading fails, it falls back to an empty collection, while a
 * failed write is logged rather than thrown.
 */
namespace LevelTwo.Config
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Xml.Serialization;
    using LevelTwo.ViewModels;

    public class XMLHistory
    {
        /// <summary>
        /// The name starts with a backslash because it is appended to the folder path by string
        /// concatenation, not Path.Combine.
        /// </summary>
        public static string FILENAME_L2ITEMS = @"\Lelev2Items.xml";

        /// <summary>
        /// Загружает данные из XML файла
        /// </summary>
        /// <param name="filename">Имя файла, откуда будет производиться чтение</param>
        /// <returns>Загруженный набор данных</returns>
        public static Object GetXmlData(String filename)
        {
            String PATH = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\RiskMan";
            if (!Directory.Exists(PATH))
            {
                DirectoryInfo di = new DirectoryInfo(PATH);
                di.Create();
            }


            // Compared by value with the field, so callers must pass exactly this string; anything
            // else skips to the null return.
            if (filename == FILENAME_L2ITEMS)
                try
                {
                    XmlSerializer reader = new XmlSerializer(typeof(List<Level2ViewModel>));
                    List<Level2ViewModel> list;
                    using (StreamReader file = new StreamReader(PATH + filename))
                        list = (List<Level2ViewModel>)reader.Deserialize(file);


                    ObservableCollection<Level2ViewModel> Lvl2 = new ObservableCollection<Level2ViewModel>();

                    for (int i = 0; i < list.Count; i++)
						{
                           // Loaded items always start as not running, whatever state was saved.
                           list[i].isRun = false;
                            // The mode list is taken from a freshly constructed Level2 model, so
                            // any list stored in the file is overwritten here.
                            list[i].ModeList = new LevelTwo.Models.Level2().ModeList;
                            Lvl2.Add(list[i]);
                        }
                    return Lvl2;
                        

                }
                catch (Exception) { return new ObservableCollection<Level2ViewModel>(); }
                


            return null;

        }
        /// <summary>
        /// Сохраняет данные в XML
        /// </summary>
        /// <param name="filename">имя файла, куда сохранять</param>
        /// <param name="List">Сохраняемые данные</param>
        public static void SetXmlData(String filename, Object List)
        {
            String PATH = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\RiskMan";
            if (!Directory.Exists(PATH))
            {
                DirectoryInfo di = new DirectoryInfo(PATH);
                di.Create();
            }

            if (filename == FILENAME_L2ITEMS)
                try
                {
                    XmlSerializer writer = new XmlSerializer(typeof(List<Level2ViewModel>));
                    // StreamWriter replaces any existing file with the new content.
                    using (StreamWriter file = new StreamWriter(PATH + filename))
                    {
                        // The serializer is built for List<Level2ViewModel>, so the object passed
                        // must be of that type or Serialize throws and the catch only logs it.
                        writer.Serialize(file, List);
                    }
                }
                catch (Exception ex)
                {
                    TheControllerRisk.Settings.cfg.SetLog(ex.ToString());
                }
        }
    }
}
