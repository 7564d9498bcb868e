/*
 * Wraps the System.Windows.MessageBox.Show overloads so every box gets Resources.APPLICATION_NAME
 * as its caption. Every other argument passes through unchanged and the MessageBox result is
 * returned as is. Overloads taking a Window show the box owned by that window.
 */
using Dorlania.CYTETEC.PrintCreator.Search.Properties;
using System.Windows;
namespace Dorlania.CYTETEC.PrintCreator.Search
{
    public static class MessageBoxEx
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            // GlobalSearchDataTables.Init uses this form to report an exception message.
            return MessageBox.Show(messageBoxText, Resources.APPLICATION_NAME);
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText)
        {
            return MessageBox.Show(owner, messageBoxText, Resources.APPLICATION_NAME);
        }

        public static MessageBoxResult Show(string messageBoxText, MessageBoxButton button)
        {
            return MessageBox.Show(messageBoxText, Resources.APPLICATION_NAME, button);
        }

        public static MessageBoxResult Show(string messageBoxText, MessageBoxImage icon)
        {
            // OK is fixed as the button set because the icon argument follows the button argument
            // in MessageBox.Show.
            return MessageBox.Show(messageBoxText, Resources.APPLICATION_NAME,
                MessageBoxButton.OK, icon);
        }

        public static MessageBoxResult Show(string messageBoxText, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, Resources.APPLICATION_NAME,
                button, icon);
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, MessageBoxButton button)
        {
            return MessageBox.Show(owner, messageBoxText, Resources.APPLICATION_NAME, button);
        }

        public static MessageBoxResult Show(string messageBoxText, MessageBoxButton button,
            MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            // defaultResult chooses the preselected button; with YesNo and No, pressing Enter
            // returns No.
            return MessageBox.Show(messageBoxText, Resources.APPLICATION_NAME,
                button, icon, defaultResult);
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, MessageBoxButton button,
            MessageBoxImage icon)
        {
            return MessageBox.Show(owner, messageBoxText, Resources.APPLICATION_NAME,
                button, icon);
        }

        public static MessageBoxResult Show(string messageBoxText, MessageBoxButton button,
            MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            // options are passed through, for example to show right-to-left reading order.
            return MessageBox.Show(messageBoxText, Resources.APPLICATION_NAME,
                button, icon, defaultResult, options);
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, MessageBoxButton button,
            MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return MessageBox.Show(owner, messageBoxText, Resources.APPLICATION_NAME,
                button, icon, defaultResult);
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, MessageBoxButton button,
            MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            // The widest form: owner, buttons, icon, default result and options all reach
            // MessageBox.Show.
            return MessageBox.Show(owner, messageBoxText, Resources.APPLICATION_NAME,
                button, icon, defaultResult, options);
        }
    }
}
