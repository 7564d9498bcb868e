/*
 * Base class for windows. On Initialized it applies a default UI font with display-mode ClearType
 * text. On Loaded it stores the work area found from the owner window in fullRect and lowers
 * MinWidth and MinHeight to fit inside it. setWindowSize uses that stored rectangle, so it depends
 * on the Loaded step having run. Every right-button release reaching the window is marked handled.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    public class WindowBase : Window
    {
        protected Rect fullRect;

        public WindowBase()
        {
            this.Initialized += WindowBase_Initialized;
            this.Loaded += WindowBase_Loaded;
        }

        private void WindowBase_Initialized(object sender, EventArgs e)
        {
            setDefaultFont();
        }

        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            //  現在の画面の作業領域取得
            adjustWindowMinSize();
        }


        protected virtual void adjustWindowMinSize()
        {
            // The work area is looked up from helper.Owner, the owner window's handle, not this
            // window's own handle.
            WindowInteropHelper helper = new WindowInteropHelper(this);

            //  現在の画面の作業領域取得
            fullRect = Win32Api.GetWorkAreaFromWindow(helper.Owner);

            //  幅、高さの調整
            this.MinWidth = Math.Min(fullRect.Width, this.MinWidth);
            this.MinHeight = Math.Min(fullRect.Height, this.MinHeight);
        }

        protected virtual void setWindowSize()
        {
            //  ウィンドウのサイズと位置を指定
            Rect wndRect = fullRect;
            wndRect.Width *= 0.9d;
            wndRect.Height *= 0.9d;

            wndRect.Width = Math.Max(wndRect.Width, this.MinWidth);
            wndRect.Height = Math.Max(wndRect.Height, this.MinHeight);

            // For a 1000 by 800 work area with small minimums, the window becomes 900 by 720 and
            // is offset by 50 and 40, centring it. The offset is added to fullRect's own Left and
            // Top.
            wndRect.Offset((fullRect.Width - wndRect.Width) / 2, (fullRect.Height - wndRect.Height) / 2d);

            Left = wndRect.Left;
            Top = wndRect.Top;
            Width = wndRect.Width;
            Height = wndRect.Height;
        }

        /// <summary>
        /// デフォルトフォント設定
        /// </summary>
        protected virtual void setDefaultFont()
        {

            this.FontFamily = new FontFamily("MS UI Gothic");
            this.SetValue(TextOptions.TextFormattingModeProperty, TextFormattingMode.Display);
            this.SetValue(TextOptions.TextRenderingModeProperty, TextRenderingMode.ClearType);

        }

        protected override void OnMouseRightButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            // The event is marked handled before the base handler runs.
            e.Handled = true;
            base.OnMouseRightButtonUp(e);
        }

    }
}
