/*
 * Loads and saves the table's rows through XMLHistory under its FILENAME_L2ITEMS key. Loading
 * casts the stored object back to an observable collection, and saving passes a new List copy of
 * the given collection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using LevelTwo.ViewModels;

namespace LevelTwo.Config
{
    /// <summary>
    /// Класс работы с историей
    /// </summary>
    public class History
    {
        public static ObservableCollection<Level2ViewModel> Load() {
            return (ObservableCollection<Level2ViewModel>)XMLHistory.GetXmlData(XMLHistory.FILENAME_L2ITEMS);
        }

        public static void Save( ObservableCollection<Level2ViewModel> list) {
            XMLHistory.SetXmlData(XMLHistory.FILENAME_L2ITEMS, list.ToList());
        }
    }
}
