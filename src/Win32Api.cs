using System;
using System.Windows;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 画面情報の取得
    /// </summary>
    internal static class Win32Api
    {
        /// <summary>
        /// ウィンドウがあるモニターの作業領域を WPF の単位 (1/96 インチ) で返す
        /// </summary>
        /// <param name="hwnd">ウィンドウハンドル (IntPtr.Zero ではプライマリモニター)</param>
        /// <returns>作業領域</returns>
        public static Rect GetWorkAreaFromWindow(IntPtr hwnd)
        {
            System.Drawing.Rectangle area = System.Windows.Forms.Screen.FromHandle(hwnd).WorkingArea;
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                // デバイスピクセルを DPI で WPF の単位に換算する
                double scaleX = 96d / graphics.DpiX;
                double scaleY = 96d / graphics.DpiY;
                return new Rect(area.X * scaleX, area.Y * scaleY, area.Width * scaleX, area.Height * scaleY);
            }
        }
    }
}
