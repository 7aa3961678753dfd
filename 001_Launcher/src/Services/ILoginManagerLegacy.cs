namespace Launcher.Services
{
    /// <summary>
    /// The login manager that signs in through the embedded browser.
    /// </summary>
    public interface ILoginManagerLegacy : ILoginManager
    {
    }
}
