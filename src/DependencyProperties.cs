/*
 * Registers four nullable-bool dependency properties owned by this DependencyObject and exposes
 * each through a CLR wrapper that reads and writes the WPF property system, so the values can take
 * part in binding, styles and triggers. No metadata is passed to Register, so every property
 * starts as null until a value is set. The wrappers add no logic of their own.
 */
using System.Windows;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 依存関係プロパティクラス
    /// </summary>
    internal class DependencyProperties : DependencyObject
    {

        /// <summary>
        /// 展開アイコンビジブル状態の依存プロパティ
        /// </summary>
        public static readonly DependencyProperty IsVisibleExpanderProperty =
             DependencyProperty.Register("IsVisibleExpander", typeof(bool?), typeof(DependencyProperties), null);

        /// <summary>
        /// マウスオーバー時の表示状態の依存プロパティ
        /// </summary>
        public static readonly DependencyProperty IsVisibleMouseHoverProperty =
             DependencyProperty.Register("IsVisibleMouseHover", typeof(bool?), typeof(DependencyProperties), null);

        /// <summary>
        /// 選択時の表示状態の依存プロパティ
        /// </summary>
        public static readonly DependencyProperty IsVisibleSelectionBorderProperty =
             DependencyProperty.Register("IsVisibleSelectionBorder", typeof(bool?), typeof(DependencyProperties), null);

        /// <summary>
        /// 操作開始時の表示状態の依存プロパティ
        /// </summary>
        public static readonly DependencyProperty IsVisibleActivateBorderProperty =
             DependencyProperty.Register("IsVisibleActivateBorder", typeof(bool?), typeof(DependencyProperties), null);

        /// <summary>
        /// 展開アイコンビジブル状態の依存プロパティ
        /// </summary>
        public bool? IsVisibleExpander
        {
            // GetValue returns object, and the as cast yields the stored bool or null. SetValue
            // accepts only values of the registered bool? type, so nothing else can be stored
            // here.
            get { return GetValue(IsVisibleExpanderProperty) as bool?; }
            set { SetValue(IsVisibleExpanderProperty, value); }
        }

        /// <summary>
        /// マウスオーバー時の表示状態の依存プロパティ
        /// </summary>
        public bool? IsVisibleMouseHover
        {
            get { return GetValue(IsVisibleMouseHoverProperty) as bool?; }
            set { SetValue(IsVisibleMouseHoverProperty, value); }
        }

        /// <summary>
        /// 選択時の表示状態の依存プロパティ
        /// </summary>
        public bool? IsVisibleSelectionBorder
        {
            get { return GetValue(IsVisibleSelectionBorderProperty) as bool?; }
            set { SetValue(IsVisibleSelectionBorderProperty, value); }
        }

        /// <summary>
        /// 操作開始時の表示状態の依存プロパティ
        /// </summary>
        public bool? IsVisibleActivateBorder
        {
            get { return GetValue(IsVisibleActivateBorderProperty) as bool?; }
            set { SetValue(IsVisibleActivateBorderProperty, value); }
        }
    }
}
