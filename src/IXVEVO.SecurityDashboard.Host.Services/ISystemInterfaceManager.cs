using System.Threading.Tasks;
using IXVEVO.SecurityDashboard.Host.Messaging;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    /// <summary>
    /// Sends requests to the elevated process over the pipe of the request's message family.
    /// </summary>
    public interface ISystemInterfaceManager
    {
        /// <summary>
        /// Sends the request and returns the response that carries its correlation id.
        /// </summary>
        Task<TResponse> SendMessageAsync<TRequest, TResponse>(TRequest request)
            where TRequest : ICorrelatedMessage
            where TResponse : ICorrelatedMessage;
    }

    /// <summary>
    /// Whether the elevated process is connected.
    /// </summary>
    public interface IConnection
    {
        bool IsConnected();
    }
}
