/*
 * Wraps MessageBox.Show so each kind of message gets its matching icon and buttons, with the
 * error, information and warning titles read from the localized resources. The question box takes
 * its title from the caller instead.
 */
using System.Windows;
using IXSALIA.Journal.RGBW200SW.UI.Properties;

namespace IXSALIA.Journal.RGBW200SW.UI.Utils
{
    /// <summary>
    /// Diese Klasse erleichtert die Anzeige von Informations-, Warnungs- und Fehlermeldungen.
    /// </summary>
    public static class MessageBoxUtils
    {
        public static void ShowError(string message)
        {
            MessageBox.Show(message, Resources.ErrorOccurredMessageTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static bool ShowQuestion(string question, string messageBoxTitle)
        {
            MessageBoxResult result = MessageBox.Show(question, messageBoxTitle, MessageBoxButton.YesNo,
                                                      MessageBoxImage.Question);
            // Both answers on a Yes/No box map to a bool: only Yes gives true, and any other
            // result, such as No, gives false.
            return result == MessageBoxResult.Yes;
        }

        public static void ShowInformation(string message)
        {
            MessageBox.Show(message, Resources.InformationOccurredMessageTitle, MessageBoxButton.OK,
                            MessageBoxImage.Information);
        }

        public static void ShowWarning(string message)
        {
            MessageBox.Show(message, Resources.WarnungOccurredMessageTitle, MessageBoxButton.OK,
                            MessageBoxImage.Warning);
        }
    }
}
