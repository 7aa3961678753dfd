/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time and hidden from
 * designers.
 */
using System.ComponentModel;

using Launcher.ViewModels;
using Launcher.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Launcher.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class NewsPage : ContentPage
    {
        public NewsPage()
        {
            // Builds the controls declared in the page's XAML, so they must not be used before
            // this call.
            InitializeComponent();
        }
    }
}
