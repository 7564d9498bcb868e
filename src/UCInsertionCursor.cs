/*
 * A control that ignores the mouse and draws a bar two units high in the system highlight colour,
 * used to mark the drop position while dragging.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// ドラッグ中の挿入位置を示す線
    /// </summary>
    public class UCInsertionCursor : UserControl
    {
        public UCInsertionCursor()
        {
            // ドロップ先の判定を妨げないよう、マウスの当たり判定から外す
            IsHitTestVisible = false;
            Content = new Border { Height = 2, Background = SystemColors.HighlightBrush };
        }
    }
}
