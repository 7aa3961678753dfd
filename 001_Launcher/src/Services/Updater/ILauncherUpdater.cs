/*
 * Mirrors IGameUpdater member for member: update checks plus cancellable StartUpdating and Verify
 * tasks.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Launcher.Services.Updater
{
	public interface ILauncherUpdater
	{
		bool IsUpdateAvailable();
		Task<bool> CheckAndReturnIfUpdateAvailable();
		Task StartUpdating(CancellationToken cancellationToken);

		Task Verify(CancellationToken cancellationToken);
	}
}
