/*
 * Holds the launcher's fixed version string and a settable flag recording whether a launcher
 * update is available.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using Compression;
using Compression.PatchInformation;
using Compression.SevenZip;
using Launcher.Services;
using Launcher.Services.Updater;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Serilog;

namespace Launcher.Models
{
    public class GameModel
    {
        

        public static string Version => "2.0.3.0";

        public bool LauncherUpdateAvailable { get; set; }
    }
}
