/*
 * Holds only two bindable values, the address to show and whether navigation is allowed. Each CLR
 * property simply reads or writes its BindableProperty.
 */
using Xamarin.Forms;

namespace Launcher.Controls
{
    /// <summary>
    /// A web view that the platform head shows with its embedded browser.
    /// </summary>
    public class CefWebView : View
    {
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(string), typeof(CefWebView));

        /// <summary>
        /// Defaults to false when a view never sets it.
        /// </summary>
        public static readonly BindableProperty AllowNavigationProperty =
            BindableProperty.Create(nameof(AllowNavigation), typeof(bool), typeof(CefWebView), false);

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }

        public bool AllowNavigation
        {
            get => (bool)GetValue(AllowNavigationProperty);
            set => SetValue(AllowNavigationProperty, value);
        }
    }
}
