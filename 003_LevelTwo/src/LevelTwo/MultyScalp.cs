/*
 * Plugin that hooks into a host window: Initialize stores the window and adds an entry under the
 * host's plugin menu, and clicking that entry opens a new MainView as a document in the host's
 * document list. Initialize must run before any click, because the click handler depends on the
 * stored window. Name, Version and Description report fixed values to the host.
 */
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

        /// <summary>
        /// Set only by Initialize, and MenuItem_Click uses it both to build the view and to
        /// register it.
        /// </summary>
        private MainWindow _main;

        #endregion

        #region Methods

        //В методе add точки входа в плагин, настраивается UI часть и устанавливаются обработчики событий
        public void Initialize(object MainContainer)
        {
            // A container that is not a MainWindow makes this cast throw InvalidCastException.
            _main = (MainWindow)MainContainer;

            Menu menu = null;
            MenuItem Plugins = null;
            // If either named element is missing, nothing is added and the plugin stays
            // unreachable from the menu without any error.
            if (_main.FindName(MENU_NAME) != null)
            {
                menu = _main.FindName(MENU_NAME) as Menu;
                if (menu.FindName(MENUITEM_NAME) != null)
                {
                    Plugins = menu.FindName(MENUITEM_NAME) as MenuItem;

                    MenuItem PluginMenuItem = new MenuItem();
                    PluginMenuItem.Foreground = new SolidColorBrush(Colors.Black);
                    PluginMenuItem.Header = TITLE;
                    PluginMenuItem.Click += new RoutedEventHandler(MenuItem_Click);


                    Plugins.Items.Add(PluginMenuItem);

                }
            }


        }


        //Функция точки входа в плагин при нажатии на элемент меню, думаю тут всё просто :)
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Each click builds a fresh view, so repeated clicks open several separate documents.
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
            // A new Version object is built on every read, always 1.0.0.0.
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
        /// <summary>
        /// These two names are looked up with FindName, so they must match element names in the
        /// host window's markup.
        /// </summary>
        private String MENU_NAME = "MenuMain";
        private String MENUITEM_NAME = "AddPlugins";

        #endregion
    }
}
