/*
 * Saves a string value under a key and returns it by key.
 */
namespace Launcher.Services
{
    public interface IEncryptedStore
    {
        void Store(string value, string key);
        string Get(string key);
    }
}
