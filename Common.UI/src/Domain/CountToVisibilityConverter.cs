/*
 * Converts an integer count to a WPF Visibility for bindings: counts at or below a threshold
 * collapse the element, and higher counts show it. Only the forward direction is supported.
 */
namespace Common.UI.Domain
{
    public class CountToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                //get new paramete for max allowed zero result
                int maxZeroResult = 0;
                if (parameter != null)
                {
                    // A parameter of "2" hides counts 0 to 2, and an unparsable string leaves the
                    // threshold at 0.
                    int.TryParse(((string)parameter), out maxZeroResult);
                }

                //visibility object
                if (((int)value) <= maxZeroResult)
                {
                    return System.Windows.Visibility.Collapsed;
                }

                return System.Windows.Visibility.Visible;
            }
            catch (System.Exception)
            {

            }
            // Reached on any exception, such as a null or non-int value, so such input collapses
            // the element.
            return System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, System.Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
