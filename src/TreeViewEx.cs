/*
 * Declares five attached WPF properties of type bool? with TreeViewEx as owner, covering expander
 * visibility, mouse-hover visibility, selection border and activate border visibility, and
 * expansion. Each has a static Get/Set pair taking a UIElement. Every property defaults to true
 * and is registered with AffectsRender, so a change invalidates that element's rendering. All
 * members are static.
 */
using System.Windows;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    class TreeViewEx : DependencyObject
    {
        /// <summary>
        /// The Get and Set names follow the attached-property naming pattern, which lets XAML set
        /// TreeViewEx.IsVisibleExpander on an element; the default is a boxed true, and null may
        /// also be stored since the type is bool?.
        /// </summary>
        public static readonly DependencyProperty IsVisibleExpanderProperty =
            DependencyProperty.RegisterAttached("IsVisibleExpander", typeof(bool?), typeof(TreeViewEx),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public static void SetIsVisibleExpander(UIElement element, bool? value)
        {
            element.SetValue(IsVisibleExpanderProperty, value);
        }
        public static bool? GetIsVisibleExpander(UIElement element)
        {
            // Returns true on elements where the property was never set, because of the registered
            // default.
            return (bool?)element.GetValue(IsVisibleExpanderProperty);
        }

        public static readonly DependencyProperty IsVisibleMouseHoverProperty =
            DependencyProperty.RegisterAttached("IsVisibleMouseHover", typeof(bool?), typeof(TreeViewEx),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public static void SetIsVisibleMouseHover(UIElement element, bool? value)
        {
            element.SetValue(IsVisibleMouseHoverProperty, value);
        }
        public static bool? GetIsVisibleMouseHover(UIElement element)
        {
            return (bool?)element.GetValue(IsVisibleMouseHoverProperty);
        }

        public static readonly DependencyProperty IsVisibleSelectionBorderProperty =
            DependencyProperty.RegisterAttached("IsVisibleSelectionBorder", typeof(bool?), typeof(TreeViewEx),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));
        
        public static void SetIsVisibleSelectionBorder(UIElement element, bool? value)
        {
            element.SetValue(IsVisibleSelectionBorderProperty, value);
        }
        public static bool? GetIsVisibleSelectionBorder(UIElement element)
        {
            return (bool?)element.GetValue(IsVisibleSelectionBorderProperty);
        }

        public static readonly DependencyProperty IsVisibleActivateBorderProperty =
            DependencyProperty.RegisterAttached("IsVisibleActivateBorder", typeof(bool?), typeof(TreeViewEx),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public static void SetIsVisibleActivateBorder(UIElement element, bool? value)
        {
            element.SetValue(IsVisibleActivateBorderProperty, value);
        }
        public static bool? GetIsVisibleActivateBorder(UIElement element)
        {
            return (bool?)element.GetValue(IsVisibleActivateBorderProperty);
        }

        /// <summary>
        /// IsExpand follows the same pattern and default and is stored separately from the four
        /// visibility flags.
        /// </summary>
        public static readonly DependencyProperty IsExpandProperty =
            DependencyProperty.RegisterAttached("IsExpand", typeof(bool?), typeof(TreeViewEx),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public static void SetIsExpand(UIElement element, bool? value)
        {
            element.SetValue(IsExpandProperty, value);
        }
        public static bool? GetIsExpand(UIElement element)
        {
            return (bool?)element.GetValue(IsExpandProperty);
        }
    }
}
