/*
 * Code-behind for a XAML content view whose layout InitializeComponent loads.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Launcher.Views
{
    [DesignTimeVisible(false)]
    public partial class VideoView : ContentView
    {
        public VideoView()
        {
            InitializeComponent();
        }
    }
}
