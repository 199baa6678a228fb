using System.Reflection;
using System.Windows;

namespace RiskMan.Views.AboutFrom
{
    /// <summary>
    /// Окно "О программе": название и версия
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            TextBlock_Version.Text = "Версия " + Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
