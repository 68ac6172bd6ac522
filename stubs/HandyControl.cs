/*
 * Stand-in for HandyControl, which no registry here serves: Growl's success and error notices,
 * shown here as plain WPF message boxes.
 */
using System.Windows;

namespace HandyControl.Controls
{
    public static class Growl
    {
        public static void Success(string message) => MessageBox.Show(message, "", MessageBoxButton.OK, MessageBoxImage.Information);

        public static void Error(string message) => MessageBox.Show(message, "", MessageBoxButton.OK, MessageBoxImage.Error);
    }
}
