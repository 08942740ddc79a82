/*
 * Declares a pipe handler that exposes its context and sends one string message asynchronously.
 */
using System.Threading.Tasks;
using Unity.Licensing.Ipc;

namespace Unity.Licensing.Client.Communication
{
    public interface IPipeHandler
    {
        IPipeContext PipeContext { get; }

        Task SendMessageAsync(string message);
    }
}
