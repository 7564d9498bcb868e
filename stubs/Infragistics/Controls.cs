// Stand-in for the Infragistics tab control, menu and dialog window, written for this project on
// plain WPF (TabControl, Menu, HeaderedContentControl).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Infragistics.Windows.Controls
{
    /// <summary>
    /// タブコントロール (TabControl そのまま)
    /// </summary>
    public class XamTabControl : TabControl
    {
    }

    /// <summary>
    /// タブ項目 (TabItem そのまま)
    /// </summary>
    public class TabItemEx : TabItem
    {
    }
}

namespace Infragistics.Controls.Menus
{
    /// <summary>
    /// メニュー (Menu そのまま)
    /// </summary>
    public class XamMenu : Menu
    {
    }

    /// <summary>
    /// メニュー項目 (MenuItem そのまま、Click を発生する)
    /// </summary>
    public class XamMenuItem : MenuItem
    {
    }
}

namespace Infragistics.Controls.Interactions
{
    /// <summary>
    /// ダイアログウィンドウの表示状態
    /// </summary>
    public enum WindowState
    {
        Normal,
        Minimized,
        Hidden
    }

    /// <summary>
    /// 親の中に置かれるダイアログウィンドウ (見出し行と内容を持つ枠。最小化で内容を隠し、閉じると非表示)
    /// </summary>
    public class XamDialogWindow : HeaderedContentControl
    {
        public static readonly DependencyProperty WindowStateProperty = DependencyProperty.Register(
            "WindowState", typeof(WindowState), typeof(XamDialogWindow), new PropertyMetadata(WindowState.Normal));

        static XamDialogWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XamDialogWindow), new FrameworkPropertyMetadata(typeof(XamDialogWindow)));
        }

        /// <summary>
        /// 表示状態
        /// </summary>
        public WindowState WindowState
        {
            get { return (WindowState)GetValue(WindowStateProperty); }
            set { SetValue(WindowStateProperty, value); }
        }

        /// <summary>
        /// モーダル表示するか (親の中に置くだけなので使わない)
        /// </summary>
        public bool IsModal { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Minimize") is ButtonBase minimize)
                minimize.Click += (s, e) => WindowState = WindowState == WindowState.Minimized ? WindowState.Normal : WindowState.Minimized;
            if (GetTemplateChild("PART_Close") is ButtonBase close)
                close.Click += (s, e) => WindowState = WindowState.Hidden;
        }
    }
}
