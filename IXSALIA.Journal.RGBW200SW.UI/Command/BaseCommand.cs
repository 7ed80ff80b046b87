using System;
using System.Windows.Input;

namespace IXSALIA.Journal.RGBW200SW.UI.Command
{
    /// <summary>
    /// Diese Klasse erleichtert die Bindung von Bedienelementen an Befehle in einem
    /// MVVM-Entwurfsmuster.
    /// </summary>
    public abstract class BaseCommand : ICommand
    {
        /// <summary>
        /// Every command must implement the action; availability defaults to always enabled.
        /// </summary>
        public abstract void Execute(object parameter);

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Subclasses call this when their availability changes, so bound controls query CanExecute
        /// again.
        /// </summary>
        public virtual void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }

        public event EventHandler CanExecuteChanged;
    }
}
