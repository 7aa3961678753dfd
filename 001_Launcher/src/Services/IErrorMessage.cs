/*
 * Shows an error message string to the user.
 */
namespace Launcher.Services
{
	public interface IErrorMessage
	{
		void ShowError(string message);
	}
}
