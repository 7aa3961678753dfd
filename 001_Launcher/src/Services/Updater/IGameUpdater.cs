/*
 * Checks for game updates, synchronously or async, then runs cancellable update and verify tasks.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Launcher.Services.Updater
{
	public interface IGameUpdater
	{
		bool IsUpdateAvailable();
		Task<bool> CheckAndReturnIfUpdateAvailable();
		Task StartUpdating(CancellationToken cancellationToken);
		Task Verify(CancellationToken cancellationToken);
	}
}
