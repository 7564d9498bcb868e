using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    public class UniformWrapPanel : WrapPanel
    {
        /// <summary>
        /// 子要素の最大ＲＥＣＴが変更されたら再描画
        /// </summary>
        public bool IsAutoUniform
        {
            get { return (bool)GetValue(IsAutoUniformProperty); }
            set { SetValue(IsAutoUniformProperty, value); }
        }

        public static readonly DependencyProperty IsAutoUniformProperty =
            DependencyProperty.Register("IsAutoUniform", typeof(bool), typeof(UniformWrapPanel),
                new FrameworkPropertyMetadata(true, IsAutoUniformChanged));

        private static void IsAutoUniformChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A flag change invalidates the measure, so the item sizes are recomputed at once.
            if (sender is UniformWrapPanel)
            {
                ((UniformWrapPanel)sender).InvalidateMeasure();
            }
        }

        /// <summary>
        /// 子要素の最大幅が変更されたら再描画
        /// </summary>
        public bool IsWidth
        {
            get { return (bool)GetValue(IsWidthProperty); }
            set { SetValue(IsWidthProperty, value); }
        }

        public static readonly DependencyProperty IsWidthProperty =
            DependencyProperty.Register("IsWidth", typeof(bool), typeof(UniformWrapPanel),
                new FrameworkPropertyMetadata(true, IsWidthChanged));

        private static void IsWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is UniformWrapPanel)
            {
                ((UniformWrapPanel)sender).InvalidateMeasure();
            }
        }

        /// <summary>
        /// 子要素の最大高さが変更されたら再描画
        /// </summary>
        public bool IsHeight
        {
            get { return (bool)GetValue(IsHeightProperty); }
            set { SetValue(IsHeightProperty, value); }
        }

        public static readonly DependencyProperty IsHeightProperty =
            DependencyProperty.Register("IsHeight", typeof(bool), typeof(UniformWrapPanel),
                new FrameworkPropertyMetadata(true, IsHeightChanged));

        private static void IsHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is UniformWrapPanel)
            {
                ((UniformWrapPanel)sender).InvalidateMeasure();
            }
        }

        /// <summary>
        /// 子要素の幅または高さの最大値に更新した子要素なしWrapPanel
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Only the dimension along the wrap direction is made uniform. Horizontal panels use
            // the widest child and vertical panels use the tallest. The other dimension is left to
            // the WrapPanel. A size set by an earlier pass goes back to automatic first, so turning
            // uniform sizing off or switching orientation or flag frees the children again.
            ItemWidth = double.NaN;
            ItemHeight = double.NaN;
            if (this.Children.Count > 0 && IsAutoUniform)
            {
                if (Orientation == System.Windows.Controls.Orientation.Horizontal)
                {
                    if (IsWidth)
                    {
                        // This is reset on every measure pass, so the items can shrink as well as
                        // grow when children change.
                        ItemWidth = 0;
                        //子要素の幅の最大値を取得する
                        foreach (UIElement element in this.Children)
                        {
                            //子要素の大きさを測る
                            element.Measure(availableSize);
                            // Children are measured with the panel's full available size. A child
                            // whose desired size is infinite or NaN is skipped, so it cannot force
                            // an unusable item size.
                            Size size = element.DesiredSize;
                            if (!double.IsInfinity(size.Width) && !double.IsNaN(size.Width))
                            {
                                //親の子要素を更新
                                ItemWidth = Math.Max(size.Width, ItemWidth);
                            }
                        }
                    }
                }
                else
                {
                    if (IsHeight)
                    {
                        ItemHeight = 0;
                        //子要素の高さの最大値を取得する
                        foreach (UIElement element in this.Children)
                        {
                            element.Measure(availableSize);
                            Size size = element.DesiredSize;
                            if (!double.IsInfinity(size.Height) && !double.IsNaN(size.Height))
                            {
                                //親の子要素を更新
                                ItemHeight = Math.Max(size.Height, ItemHeight);
                            }
                        }
                    }
                }
            }

            // The base WrapPanel then lays out every child in a cell of the size just computed.
            return base.MeasureOverride(availableSize);
        }
    }
}
