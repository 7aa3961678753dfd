/*
 * Writes a Stream out under a given file name, through Write or WriteAsync.
 */
using System.IO;

namespace Launcher.Services.Updater
{
	public interface IWriteStream
	{
		void Write(Stream stream, string fileName);
		void WriteAsync(Stream stream, string fileName);
	}
}
