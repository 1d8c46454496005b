/*
 * Binding converter that turns an item into its position in the list shown by an ItemsView,
 * returning -1 for each case it cannot resolve. The binding parameter must itself be a Binding
 * whose Source is that ItemsView. The converter reads Source directly and never evaluates the
 * binding's path. FindIndex does the same lookup for callers that already hold the collection.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities.Converters
{
    public class IndexValueConverter : IValueConverter
    {
        public const int NoIndex = -1;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return NoIndex;
            }

            if (parameter == null)
            {
                return NoIndex;
            }

            var bindingCollection = parameter as Binding;
            if (bindingCollection == null)
            {
                return NoIndex;
            }

            if (bindingCollection.Source == null)
            {
                return NoIndex;
            }

            var itemsView = bindingCollection.Source as ItemsView;
            if (itemsView == null)
            {
                return NoIndex;
            }

            // An ItemsSource that is only IEnumerable and not IList yields NoIndex. IList.IndexOf
            // also returns -1 for an absent item, which lines up with NoIndex.
            if (itemsView.ItemsSource is IList)
            {
                return (itemsView.ItemsSource as IList).IndexOf(value);
            }

            return NoIndex;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Unlike Convert, the collection is passed in directly rather than reached through a
        /// Binding and an ItemsView.
        /// </summary>
        public static int FindIndex(object value, object collection)
        {
            if (value == null)
            {
                return NoIndex;
            }

            if (collection == null)
            {
                return NoIndex;
            }

            if (collection is IList list)
            {
                return list.IndexOf(value);
            }

            return NoIndex;
        }
    }
}
