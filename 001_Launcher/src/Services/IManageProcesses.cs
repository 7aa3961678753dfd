namespace Launcher.Services
{
	public interface IManageProcesses
	{
		/// <summary>
		/// Starts a new process with the given filename and arguements.
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="args"></param>
		/// <param name="workingDirectory"></param>
		/// <returns>Was started Successfully?</returns>
		bool LaunchProcess(string fileName, string args, string workingDirectory);

		/// <summary>
		/// Checks if this application is already running.
		/// </summary>
		/// <returns>Is already Running?</returns>
		bool IsAlreadyRunning();

		/// <summary>
		/// Checks if the specified process is already running.
		/// </summary>
		/// <param name="exeName"></param>
		/// <returns></returns>
		bool IsAlreadyRunning(string exeName);

		/// <summary>
		/// Exits this application, then starts new processs of the updated
		/// launcher, and provides a name for this application.
		/// </summary>
		void UpdateRestart();
	}
}
