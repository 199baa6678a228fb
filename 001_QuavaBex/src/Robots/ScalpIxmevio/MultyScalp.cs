/*
 * Plugin that adds a menu entry to the host MainWindow and opens a new KLevels document each time
 * the entry is clicked. Initialize must run first, because it stores the window that the click
 * handler uses.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using RiskMan;
using System.Windows;
using TheControllerRisk;
using RiskMan.Models;
using QuavaBex;

namespace ScalpIxmevio
{
    public class MultyScalp : IPlugin
    {
        private string TITLE = "Аркадий";
        private string NAME = "SoltevioModul";
        private string DESCRIPTION = "Выставление заявок по уровням";
        private string MENU_NAME = "MenuMain";
        private string MENUITEM_NAME = "AddPlugins";
        #region IPlugin members

        private MainWindow _main;
        
        /// <summary>
        /// Название плагина
        /// </summary>
        public string Name
        {
            get
            {
                return NAME;
            }
        }

        public Version Version
        {
            get { return new Version(1, 0, 0, 0); }
        }

        /// <summary>
        /// Краткое описание плагина
        /// </summary>
        public string Description
        {
            get
            {
                return DESCRIPTION;
            }
        }

        /// <summary>
        /// Инициализация плагина
        /// </summary>
        /// <param name="MainContainer">Указатель на главный контейнер</param>
        public void Initialize(object MainContainer)
        {
            // The container must be a MainWindow, otherwise the cast throws.
            _main = (MainWindow)MainContainer;

            #region Menu
            Menu MyMenu = null;
            MenuItem AddPlugins = null;
            // If either the menu or its "AddPlugins" item is not found by name, no entry is added
            // and the plugin stays inactive.
            if (_main.FindName(MENU_NAME) != null)
            {
                MyMenu= _main.FindName(MENU_NAME) as Menu;
                if (MyMenu.FindName(MENUITEM_NAME) != null)
                {
                    AddPlugins= MyMenu.FindName(MENUITEM_NAME) as MenuItem;
                    MenuItem MyMenuItem = new MenuItem();
                    MyMenuItem.Header = TITLE;
                    MyMenuItem.Foreground = new SolidColorBrush(Colors.Black);
                    MyMenuItem.Click += MenuItem_Click;
                    AddPlugins.Items.Add(MyMenuItem);
                }
            }
            #endregion
        }


        /// <summary>
        /// Each click creates a separate KLevels with its own timer and its own copy of the rows
        /// loaded from XML.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var kLevels = new KLevels(_main);
            kLevels.Title = TITLE;
            kLevels.Activate();
            // Adding the document to MyDocuments is what shows it in the host window.
            _main.MyDocuments.Add(kLevels);
        }
        /// <summary>
        /// Деактивизация плагина
        /// </summary>
        public void Dispose()
        {

        }

        #endregion
    }
}
