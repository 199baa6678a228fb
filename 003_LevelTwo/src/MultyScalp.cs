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


            if (filename == FILENAME_L2ITEMS)
                try
                {
                    XmlSerializer reader = new XmlSerializer(typeof(List<Level2ViewModel>));
                    List<Level2ViewModel> ram = new List<Level2ViewModel>();
                    using (StreamReader file = new StreamReader(PATH + filename))
                        ram = (List<Level2ViewModel>)reader.Deserialize(file);


                    ObservableCollection<Level2ViewModel> Lvl2 = new ObservableCollection<Level2ViewModel>(); ;

                    for (int i = 0; i < ram.Count; i++)
						{
                           ram[i].isRun = false;
                            ram[i].ModeList = new LevelTwo.Models.Level2().ModeList;
                            Lvl2.Add(ram[i]);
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
                    using (StreamWriter file = new StreamWriter(PATH + filename))
                    {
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
namespace LevelTwo
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using AvalonDock;
    using RiskMan;
    using LevelTwo.Views;

    //Реализация плгина должна наследоваться от этого интерфейса
    public class MultyScalp : IPlugin
    {
        #region Fields

        private MainWindow _main;

        #endregion

        #region Methods

        //В методе add точки входа в плагин, настраивается UI часть и устанавливаются обработчики событий
        public void Initialize(object MainContainer)
        {
            _main = (MainWindow)MainContainer;

            Menu menu = null;
            MenuItem Plugins = null;
            if (_main.FindName(MENU_NAME) != null)
            {
                menu = _main.FindName(MENU_NAME) as Menu;
                if (menu.FindName(MENUITEM_NAME) != null)
                {
                    Plugins = menu.FindName(MENUITEM_NAME) as MenuItem;

                    MenuItem DevMsgMenuItem = new MenuItem();
                    DevMsgMenuItem.Foreground = new SolidColorBrush(Colors.Black);
                     DevMsgMenuItem.Header = TITLE;
                    DevMsgMenuItem.Click             += new RoutedEventHandler(MenuItem_Click);


                    Plugins.Items.Add(DevMsgMenuItem);

                }
            }


        }


        //Функция точки входа в плагин при нажатии на элемент меню, думаю тут всё просто :)
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var view = new MainView(_main);
            view.Title = TITLE;
            view.Activate();
            _main.MyDocuments.Add(view);


        }

   

        public void Dispose()
        {

        }

        #endregion

        #region Properties

        #region NAME

        public String Name
        {
            get { return NAME; }
        }





        #endregion

        #region VERSION

        public Version Version
        {
            get { return new Version(1, 0, 0, 0); }
        }




        #endregion

        #region DESCRIPTION

        public String Description
        {
            get { return DESCRIPTION; }
        }



        #endregion
        private string TITLE = "Выставление по уровням";
        private String NAME = "LevelTwoModul";
        private String DESCRIPTION = "Выставление заявок по уровням";
        private String MENU_NAME = "MenuMain";
        private String MENUITEM_NAME = "AddPlugins";

        #endregion
    }
}
