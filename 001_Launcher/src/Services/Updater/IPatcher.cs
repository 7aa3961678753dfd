/*
 * Has the updater interfaces' check, update and verify members, plus an async Initialize and a
 * ProgressEvent carrying UriPatcher ProgressData.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UriPatcher;

namespace Launcher.Services.Updater
{
	public interface IPatcher
	{
		Task Initialize();
		bool IsUpdateAvailable();
		Task<bool> CheckAndReturnIfUpdateAvailable();
		Task StartUpdating(CancellationToken cancellationToken);
		event EventHandler<ProgressData> ProgressEvent;

		Task Verify(CancellationToken cancellationToken);
	}
}
