using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    internal class IsCheckedFilterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var observableCollection = value as ObservableCollection<SearchItem>;
            if (observableCollection != null)
            {
                // Keeps items whose IsChecked is true or null, so only an explicit false is
                // filtered out; the view refilters whenever an item's IsChecked changes.
                var result = new ListCollectionView(observableCollection) { Filter = item => ((SearchItem)item).IsChecked != false, IsLiveFiltering = true };
                result.LiveFilteringProperties.Add("IsChecked");

                return result;
            }

            // Anything other than an ObservableCollection<SearchItem> passes through unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
