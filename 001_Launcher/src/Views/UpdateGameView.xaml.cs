/*
 * A Xamarin.Forms content view whose layout is declared in XAML that is compiled at build time.
 */
namespace Launcher.Views
{
    using System.ComponentModel;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class UpdateGameView : ContentView
    {
      public UpdateGameView()
      {
        // Builds the XAML-declared controls; named elements stay null until this call.
        InitializeComponent();
      }
    }
}
