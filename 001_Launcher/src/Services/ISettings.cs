/*
 * Saves a SettingsModel, reporting success, and loads one back.
 */
using Launcher.Models;

namespace Launcher.Services
{
	public interface ISettings
	{
		bool Save(SettingsModel settingsModel);
		SettingsModel Load();
	}
}
