/*
 * Binds an XML tree to this control. When the ItemsSource dependency property receives a new
 * XElement, the change callback rebuilds DataContext from SearchItem.GetItemCollection, passing
 * null as the second argument.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// UCCheckTreeView.xaml の相互作用ロジック
    /// </summary>
    public partial class UCCheckTreeView : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(XElement), typeof(UCCheckTreeView), new PropertyMetadata(OnItemsSourcePropertyChangedCallBack));

        public UCCheckTreeView()
        {
            InitializeComponent();
        }

        public XElement ItemsSource
        {
            get { return (XElement)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static void OnItemsSourcePropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and registered once for the type, so it checks that the
            // changed object is a UCCheckTreeView before forwarding to that instance.
            if (!(d is UCCheckTreeView item))
            {
                return;
            }

            item.OnItemsSourcePropertyChanged();
        }

        public void OnItemsSourcePropertyChanged()
        {
            DataContext = SearchItem.GetItemCollection(ItemsSource, null);
        }
    }
}
