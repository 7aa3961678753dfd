// Stands in for the game's patch server (not shipped):
//   PatchHost <gameFolder> <port> [patchListName]
// packs the game folder and serves it on http://127.0.0.1:<port>/ until Ctrl+C or SIGTERM.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using PatchHost;

if (args.Length < 2)
{
    Console.Error.WriteLine("usage: PatchHost <gameFolder> <port> [patchListName]");
    return 1;
}

using var server = new PatchServer(args[0], int.Parse(args[1]), args.Length > 2 ? args[2] : PatchServer.DefaultPatchListName);
server.Start();
Console.WriteLine($"Serving {args[0]} at {server.Url}{server.PatchListName}");

using var stop = new ManualResetEventSlim();
using var onInterrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, context => { context.Cancel = true; stop.Set(); });
using var onTerminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); });
stop.Wait();
return 0;
