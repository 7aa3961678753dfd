/*
 * Shows an OK message box, or asks yes/no and returns the choice.
 */
namespace Launcher.Services
{
    public interface IDialogPopUp
    {
        void MessageBoxOkay(string message, string title);
        bool MessageBoxYesNo(string message, string title);
    }
}
