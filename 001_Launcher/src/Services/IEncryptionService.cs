/*
 * Turns text into encrypted text and back, string to string.
 */
namespace Launcher.Services
{
	public interface IEncryptionService
	{
		string Encrypt(string text);
		string Decrypt(string text);

	}
}
