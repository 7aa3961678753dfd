using System.Threading.Tasks;

namespace Launcher.Services
{
    public interface IOpenUri
	{
		/// <summary>
		/// Open a given URL in a browser. Should work on all platforms.
		/// </summary>
		/// <param name="uri">URL to be opened.</param>
		Task OpenUriAsync(string uri);

		/// <summary>
		/// Open the given URL in te default browser.
		/// </summary>
		/// <param name="uri"></param>
		void OpenUri(string uri);
	}
}
