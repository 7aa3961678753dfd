/*
 * Pairs RunServer, which yields a string and is optionally cancellable, with RunClient taking
 * arguments; the connect timeout is in seconds.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Launcher.Services
{
    public interface ICallbackManager
    {
        int ClientConnectTimeoutSeconds { get; set; }
        Task RunClient(string args);
        Task<string> RunServer(CancellationToken? token = default);
        void SetName(string name);
    }
}
