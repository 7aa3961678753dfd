/*
 * Lists two server choices, Phoenix and Dragon, numbered 0 and 1.
 */
namespace Launcher.Models
{
    public enum ServerEnum
    {
        Phoenix,
        Dragon
    }
}
