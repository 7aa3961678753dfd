/*
 * Xamarin.Forms content view whose layout comes from XAML compiled at build time, hidden from
 * design-time toolboxes.
 */
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Launcher.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class NavigationView : ContentView
    {
        public NavigationView()
        {
            // Builds the XAML-defined children; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
