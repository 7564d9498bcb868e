/*
 * A popup that keeps Popup's own outside-click closing off and closes itself instead: on Escape,
 * on a click outside its content in the owning window, on any click in a window owned by that
 * window, and when keyboard focus leaves to no element. Handlers on the window and its owned
 * windows are attached when the popup opens and removed when it closes. Owned windows are
 * enumerated at open time, so a window created later gets no handler. A class handler activates
 * the native window hosting a text box that is about to take keyboard focus, using user32
 * SetActiveWindow.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>フォーカスのあるコントロールに自動的にフォーカスをあわせるポップアップです</summary>
    internal class PopupEx : Popup
    {
        public PopupEx()
        {
            // StaysOpen true disables the built-in closing, so the handlers below decide when the
            // popup closes.
            this.StaysOpen = true;
            this.Opened += new EventHandler(this.PopupEx_Opened);
            this.Closed += new EventHandler(this.PopupEx_Closed);
            this.KeyDown += new KeyEventHandler(this.PopupEx_KeyDown);
        }

        static PopupEx()
        {
            // Registered once for all instances by the static constructor; true runs the handler
            // even when the event was already marked handled.
            EventManager.RegisterClassHandler(
                typeof(PopupEx), UIElement.PreviewGotKeyboardFocusEvent,
                new KeyboardFocusChangedEventHandler(onPreviewGotKeyboardFocus), true);
        }
        [DllImport("user32.dll")]
        static extern IntPtr SetActiveWindow(IntPtr hWnd);
        private static void onPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus is TextBoxBase)
            {
                // The HwndSource is null when the text box is not connected to a native window,
                // and then nothing is activated.
                HwndSource src = PresentationSource.FromVisual((TextBoxBase)e.NewFocus) as HwndSource;
                if (src != null) { SetActiveWindow(src.Handle); }
            }
        }

        private void PopupEx_Opened(object sender, EventArgs e)
        {
            Window window = this.getWindow();
            if (window != null)
            {
                window.PreviewMouseLeftButtonDown +=
                    new MouseButtonEventHandler(this.window_PreviewMouseButtonDown);
                window.PreviewMouseRightButtonDown +=
                    new MouseButtonEventHandler(this.window_PreviewMouseButtonDown);
                window.LostKeyboardFocus +=
                    new KeyboardFocusChangedEventHandler(this.window_LostKeyboardFocus);
                foreach (Window item in window.OwnedWindows)
                {
                    item.PreviewMouseLeftButtonDown +=
                        new MouseButtonEventHandler(this.ownedWindow_PreviewMouseButtonDown);
                    item.PreviewMouseRightButtonDown +=
                        new MouseButtonEventHandler(this.ownedWindow_PreviewMouseButtonDown);
                }
            }
        }

        private void PopupEx_Closed(object sender, EventArgs e)
        {
            Window window = this.getWindow();
            if (window != null)
            {
                // New delegates with the same target and method compare equal, so these removals
                // match the ones added in PopupEx_Opened.
                window.PreviewMouseLeftButtonDown -=
                    new MouseButtonEventHandler(this.window_PreviewMouseButtonDown);
                window.PreviewMouseRightButtonDown -=
                    new MouseButtonEventHandler(this.window_PreviewMouseButtonDown);
                window.LostKeyboardFocus -=
                    new KeyboardFocusChangedEventHandler(this.window_LostKeyboardFocus);
                foreach (Window item in window.OwnedWindows)
                {
                    item.PreviewMouseLeftButtonDown -=
                        new MouseButtonEventHandler(this.ownedWindow_PreviewMouseButtonDown);
                    item.PreviewMouseRightButtonDown -=
                        new MouseButtonEventHandler(this.ownedWindow_PreviewMouseButtonDown);
                }
            }
        }

        private void PopupEx_KeyDown(object sender, KeyEventArgs e)
        {
            // ESC キーでPopupを閉じる。
            if (e.Key == Key.Escape)
            {
                // Setting IsOpen to false raises Closed, which unhooks the window handlers.
                this.IsOpen = false;
                e.Handled = true;
            }
        }

        private void window_PreviewMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = e.OriginalSource as UIElement;
            if (element == null) { return; }
            Window window = this.getWindow();
            if (window == null) { return; }
            // Closes when the click is inside the window but outside the popup content, or when
            // neither the content nor the clicked element is hit at the click point.
            if ((!Child.IsAncestorOf(element) && window.IsAncestorOf(element)) ||
                (VisualTreeHelper.HitTest(Child, e.GetPosition(Child)) == null &&
                VisualTreeHelper.HitTest(element, e.GetPosition(element)) == null))
            {
                this.IsOpen = false;
            }
        }

        private void ownedWindow_PreviewMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse press in an owned window closes the popup, with no check of what was
            // clicked.
            this.IsOpen = false;
        }

        private void window_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // NewFocus is null when keyboard focus goes to no element, such as after switching to
            // another application.
            if (e.NewFocus == null)
            {
                this.IsOpen = false;
            }
        }

        private Window getWindow()
        {
            // Without a Parent no window is found, so opening and closing attach and remove
            // nothing.
            if (this.Parent == null) { return null; }
            return Window.GetWindow(this.Parent);
        }
    }
}
