/*
 * Window for editing the view's list of volume values, bound directly to VolItems.VolumeList.
 */
using System;
using System.Windows;

namespace Scalp
{
    /// <summary>
    /// Список объемов (в процентах от максимального) панели
    /// </summary>
    public partial class VollumSettings : Window
    {
        private readonly ScalpView _view;

        public VollumSettings(ScalpView view)
        {
            InitializeComponent();
            _view = view;
            ListBox_Volumes.ItemsSource = _view.VolItems.VolumeList;
        }

        private void Button_Add_Click(object sender, RoutedEventArgs e)
        {
            int volume;
            // Only positive whole numbers not yet in the list are accepted; any other input is
            // ignored without a message.
            if (int.TryParse(TextBox_Volume.Text, out volume) && volume > 0 && !_view.VolItems.VolumeList.Contains(volume))
            {
                _view.VolItems.VolumeList.Add(volume);
                // The list is kept in ascending order after every addition.
                _view.VolItems.VolumeList.Sort();
                // VolumeList is a plain List<int> that raises no change notifications, so the list
                // box must be refreshed by hand.
                ListBox_Volumes.Items.Refresh();
            }
        }

        private void Button_Del_Click(object sender, RoutedEventArgs e)
        {
            if (ListBox_Volumes.SelectedItem != null)
            {
                // Remove deletes the first entry equal to the selected value.
                _view.VolItems.VolumeList.Remove((int)ListBox_Volumes.SelectedItem);
                ListBox_Volumes.Items.Refresh();
            }
        }
    }
}
