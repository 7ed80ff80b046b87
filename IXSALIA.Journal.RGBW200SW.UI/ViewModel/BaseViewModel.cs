/*
 * Base for view models whose property setters call OnPropertyChanged with their own name so bound
 * controls refresh; when no handler is attached, nothing is raised.
 */
using System.Windows;
using System.ComponentModel;

namespace IXSALIA.Journal.RGBW200SW.UI.ViewModel
{
    /// <summary>
    /// Diese Klasse unterstützt das MVVM-Entwurfsmuster.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
