/*
 * A view model that only sets its page title to "News".
 */
namespace Launcher.ViewModels
{
    public class NewsViewModel : BaseViewModel
    {
        public NewsViewModel()
        {
            Title = "News";
        }
    }
}
