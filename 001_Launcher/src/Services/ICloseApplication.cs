namespace Launcher.Services
{
	/// <summary>
	/// Lets shared code close the application without knowing the platform.
	/// </summary>
	public interface ICloseApplication
	{
		/// <summary>
		///     Closes the applicatio
		///     Best to not call this directly from inside a Task
		/// </summary>
		void CloseApplication();
	}
}
