/*
 * Reads the mouse cursor position through Win32 calls and converts it into WPF units relative to
 * the window that hosts a given visual.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	internal static class CursorInfo
	{
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern void GetCursorPos(out POINT pt);

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern int ScreenToClient(System.IntPtr hwnd, ref POINT pt);

		public static Point GetNowPosition(Visual v)
		{
			POINT pt;
			GetCursorPos(out pt);
			// The visual must be shown in a window backed by an HwndSource, because source is
			// dereferenced directly.
			var source = PresentationSource.FromVisual(v) as HwndSource;
			ScreenToClient(source.Handle, ref pt);
			// ScreenToClient makes the point relative to the client area, and the scale factors
			// turn physical pixels into WPF units. For example, at 144 DPI, 150 pixels becomes
			// 100.
			return new Point(pt.X * source.CompositionTarget.TransformFromDevice.M11, pt.Y * source.CompositionTarget.TransformFromDevice.M22);
		}

		/// <summary>
		/// マウスのポインター位置を受けるのに使う
		/// </summary>
		private struct POINT
		{
			/// <summary>
			/// X座標
			/// </summary>
			public int X;

			/// <summary>
			/// Y座標
			/// </summary>
			public int Y;
		}
	}
}
