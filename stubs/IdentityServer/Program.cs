// Stands in for the launcher's sign-in server (not shipped):
//   IdentityServer <port> <sub> <name> <email> [token-file]
// serves a minimal OpenID Connect provider on http://127.0.0.1:<port> that signs in that one
// account without a form, until Ctrl+C or SIGTERM. Given a token file, the tokens it gives are
// kept there across its restarts.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using IdentityServer;

if (args.Length < 4)
{
    Console.Error.WriteLine("usage: IdentityServer <port> <sub> <name> <email> [token-file]");
    return 1;
}

using var server = new IdentityProvider(int.Parse(args[0]), args[1], args[2], args[3], args.Length > 4 ? args[4] : null);
server.Start();
Console.WriteLine($"Signing in {args[2]} <{args[3]}> at {server.Authority}");

using var stop = new ManualResetEventSlim();
using var onInterrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, context => { context.Cancel = true; stop.Set(); });
using var onTerminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); });
stop.Wait();
return 0;
