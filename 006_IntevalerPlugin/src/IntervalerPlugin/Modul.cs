/*
 * Registers the interval robot as a host plugin. Initialize receives the main window, finds its
 * main menu and plugin submenu by name, and appends a menu item. Clicking that item opens a new
 * AutoTimerView as a document. Name, Version and Description give the host fixed identity values.
 */
using System;
using RiskMan;


using System.Windows;
using System.Windows.Controls;

using System.Windows.Media;


using System.ComponentModel;
using AvalonDock;
using IntervalerPlugin;


namespace IntervalerModul
{
    public class Modul : IPlugin
    {
        string TITLE = "Временной робот";
        public string Name { get { return NAME; } }
        public Version Version { get { return new Version(1, 0, 0, 0); } }
        public string Description { get { return DESCRIPTION; } }
        private MainWindow _main;


        string NAME = "IntervalerModul";
        string DESCRIPTION = "Выставление заявок через определенный интервал времени";

        string MENU_NAME = "MenuMain";//имя меню
        string MENUITEM_NAME = "AddPlugins";//имя заголовка меню

        public void Initialize(object MainContainer)
        {
            _main = (MainWindow)MainContainer;
            Menu SourceMenu = null;
            MenuItem AddPlugins = null;

            // проверяем есть ли такой элемент, если есть то используем ссылку
            if (_main.FindName(MENU_NAME) != null)
            {
                SourceMenu = _main.FindName(MENU_NAME) as Menu;
                // Both name lookups must succeed; if either element is not found, no menu item is
                // added and no error is raised.
                if (SourceMenu.FindName(MENUITEM_NAME) != null)
                {
                    AddPlugins = SourceMenu.FindName(MENUITEM_NAME) as MenuItem;
                    MenuItem item = new MenuItem(); 
                    item.Header = TITLE; 
                    item.Foreground = new SolidColorBrush(Colors.Black); 
                    item.Click += MenuItem_Click;
                    AddPlugins.Items.Add(item);
                }
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Each click builds a separate view with its own timer and its own freshly loaded copy
            // of the saved rows.
            var autoTimer = new AutoTimerView(_main);
            autoTimer.Title = TITLE;
            autoTimer.Activate();

            _main.MyDocuments.Add(autoTimer);
        }

        public void Dispose()
        {

        }
    }
}
