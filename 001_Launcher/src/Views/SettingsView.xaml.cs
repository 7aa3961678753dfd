using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Launcher.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : ContentView
    {
        public SettingsView()
        {
            // Builds the XAML layout, which creates this view's own SettingsViewModel.
            InitializeComponent();
        }
    }
}
