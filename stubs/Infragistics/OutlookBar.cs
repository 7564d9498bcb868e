// Stand-in for the Infragistics outlook bar, written for this project on plain WPF (ItemsControl of
// HeaderedContentControl groups): a pane that can be minimized to a narrow strip and resized from
// its left edge.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Infragistics.Windows.OutlookBar.Events;

namespace Infragistics.Windows.OutlookBar
{
    /// <summary>
    /// グループを並べる折りたたみ可能なペイン
    /// </summary>
    public class XamOutlookBar : ItemsControl
    {
        public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register(
            "IsMinimized", typeof(bool), typeof(XamOutlookBar), new PropertyMetadata(false, onIsMinimizedChanged));

        /// <summary>最小化したときの幅</summary>
        private const double minimizedWidth = 30;

        /// <summary>最小化する前の幅 (元に戻すときに使う)</summary>
        private double restoreWidth;

        static XamOutlookBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XamOutlookBar), new FrameworkPropertyMetadata(typeof(XamOutlookBar)));
        }

        /// <summary>
        /// ユーザーの操作で最小化する直前 (Cancel で取りやめる)
        /// </summary>
        public event EventHandler<OutlookBarCancelableRoutedEventArgs> NavigationPaneMinimizing;

        /// <summary>
        /// 最小化されているか
        /// </summary>
        public bool IsMinimized
        {
            get { return (bool)GetValue(IsMinimizedProperty); }
            set { SetValue(IsMinimizedProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Toggle") is ButtonBase toggle)
                toggle.Click += (s, e) =>
                {
                    var args = new OutlookBarCancelableRoutedEventArgs();
                    if (!IsMinimized)
                        NavigationPaneMinimizing?.Invoke(this, args);
                    if (!args.Cancel)
                        IsMinimized = !IsMinimized;
                };
            if (GetTemplateChild("PART_Resize") is Thumb resize)
                resize.DragDelta += (s, e) => Width = Math.Max(minimizedWidth, ActualWidth - e.HorizontalChange);
        }

        private static void onIsMinimizedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bar = (XamOutlookBar)d;
            if ((bool)e.NewValue)
            {
                bar.restoreWidth = bar.Width;
                bar.Width = minimizedWidth;
            }
            else
            {
                bar.Width = bar.restoreWidth;
            }
        }
    }

    /// <summary>
    /// 見出しと内容を持つグループ
    /// </summary>
    public class OutlookBarGroup : HeaderedContentControl
    {
        static OutlookBarGroup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OutlookBarGroup), new FrameworkPropertyMetadata(typeof(OutlookBarGroup)));
        }
    }
}

namespace Infragistics.Windows.OutlookBar.Events
{
    /// <summary>
    /// 取りやめできるペインのイベントの引数
    /// </summary>
    public class OutlookBarCancelableRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>操作を取りやめるか</summary>
        public bool Cancel { get; set; }
    }
}
