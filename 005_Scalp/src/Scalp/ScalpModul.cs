/*
 * Adds a "Скальперский стакан" entry under the host window's plugin menu, and each click on it
 * opens a new ScalpView document. Initialize must run before any click, because the click handler
 * uses the window it stores.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RiskMan;

namespace Scalp
{
    /// <summary>
    /// Плагин "Скальперский стакан": пункт в меню AddPlugins открывает ScalpView
    /// </summary>
    public class ScalpModul : IPlugin
    {
        private string TITLE = "Скальперский стакан";
        private string NAME = "ScalpModul";
        private string DESCRIPTION = "Панель заявок скальпера и защитные стопы";
        private string MENU_NAME = "MenuMain";
        private string MENUITEM_NAME = "AddPlugins";

        private MainWindow _main;

        public string Name
        {
            get { return NAME; }
        }

        public Version Version
        {
            get { return new Version(1, 0, 0, 0); }
        }

        public string Description
        {
            get { return DESCRIPTION; }
        }

        public void Initialize(object MainContainer)
        {
            // The cast throws InvalidCastException if the host passes anything other than a
            // MainWindow.
            _main = (MainWindow)MainContainer;
            var menu = _main.FindName(MENU_NAME) as Menu;
            // If either the menu or its item cannot be found, no entry is added and Initialize
            // returns without error.
            var plugins = menu == null ? null : menu.FindName(MENUITEM_NAME) as MenuItem;
            if (plugins != null)
            {
                var item = new MenuItem { Header = TITLE, Foreground = new SolidColorBrush(Colors.Black) };
                item.Click += MenuItem_Click;
                plugins.Items.Add(item);
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Each click creates a separate view, so repeated clicks open several documents.
            var view = new ScalpView();
            view.Title = TITLE;
            _main.MyDocuments.Add(view);
            view.Activate();
        }

        public void Dispose()
        {
        }
    }
}
