/*
 * Single-method contract for restarting the running application.
 */
namespace Launcher.Services
{
	public interface IRestartApp
	{
		void RestartApp();
	}
}
