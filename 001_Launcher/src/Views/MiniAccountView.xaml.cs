/*
 * Code-behind for a XAML-defined Xamarin.Forms content view, with no state or logic of its own.
 */
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Launcher.ViewModels;
using Launcher.Helpers;

namespace Launcher.Views
{
    [DesignTimeVisible(false)]
    public partial class MiniAccountView : ContentView
    {
        public MiniAccountView()
        {
            // Loads the XAML markup; any named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
