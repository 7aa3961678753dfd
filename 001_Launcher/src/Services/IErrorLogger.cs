/*
 * Logs error messages, optionally with the Exception that caused them.
 */
using System;

namespace Launcher.Services
{
	public interface IErrorLogger
	{
		void ErrorException(string message, Exception ex);
		void Error(string message);
	}
}
