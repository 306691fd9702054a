/*
 * Answers three queries (whether a password is set, whether a given password is valid, and the
 * last boot time) by sending a correlated request through the system interface manager and
 * unwrapping the response body. Each public method builds its request with a fresh GUID from the
 * guid factory and hands it to the shared SendAsync. SendAsync logs the round trip and turns a
 * response that carries an exception body into a WmiServiceException. Otherwise it returns the
 * response. ConfigureAwait(false) keeps the continuations off the caller's synchronization
 * context.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Host.Messaging.Wmi;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;

namespace IXVEVO.SecurityDashboard.Host.Services.Wmi
{
    /// <summary>
    /// Each query is one request/response round trip to the elevated process, as in RegistryService.
    /// </summary>
    public sealed class PublicWmiService : IPublicWmiService
    {
        private readonly IHostLogger _hostLogger;
        private readonly IGuidFactory _guidFactory;
        private readonly ISystemInterfaceManager _systemInterfaceManager;

        public PublicWmiService(IHostLogger hostLogger, IGuidFactory guidFactory, ISystemInterfaceManager systemInterfaceManager)
        {
            _hostLogger = hostLogger;
            _guidFactory = guidFactory;
            _systemInterfaceManager = systemInterfaceManager;
        }

        public async Task<bool> IsPasswordSetAsync()
        {
            var response = await SendAsync<IsPasswordSetRequest, IsPasswordSetResponse, BoolResponseBody>(new IsPasswordSetRequest(_guidFactory.CreateGuid())).ConfigureAwait(false);
            return response.Body.Value;
        }

        public async Task<bool> ValidatePasswordAsync(string password)
        {
            // The password travels only in the request body, and SendAsync never logs the body.
            var request = new ValidatePasswordRequest(_guidFactory.CreateGuid()) { Body = { Password = password } };
            var response = await SendAsync<ValidatePasswordRequest, ValidatePasswordResponse, BoolResponseBody>(request).ConfigureAwait(false);
            return response.Body.Value;
        }

        public async Task<DateTime> GetLastBoot()
        {
            var response = await SendAsync<GetLastBootRequest, GetLastBootResponse, GetLastBootResponseBody>(new GetLastBootRequest(_guidFactory.CreateGuid())).ConfigureAwait(false);
            return response.Body.Value;
        }

        /// <summary>
        /// The TBody constraint guarantees that every response body exposes ExceptionBody and
        /// ReturnCode, so one error path serves all three queries.
        /// </summary>
        private async Task<TResponse> SendAsync<TRequest, TResponse, TBody>(TRequest request)
            where TRequest : ICorrelatedMessage
            where TResponse : CorrelatedMessageBase<TBody>
            where TBody : BaseResponseBody, new()
        {
            // Only the request type and its metadata are logged, not the body, which for
            // ValidatePasswordRequest holds the password.
            _hostLogger.Verbose("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);

            var response = await _systemInterfaceManager.SendMessageAsync<TRequest, TResponse>(request).ConfigureAwait(false);

            _hostLogger.Verbose("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            // A non-null ExceptionBody means the elevated side failed, so Body.Value is not read
            // in that case.
            if (response.Body.ExceptionBody is not null)
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);
                // The message names the request type, so an IsPasswordSetRequest failure reads
                // "Failed to perform task IsPasswordSetRequest", with the remote exception body
                // and return code passed along.
                HostServiceExceptionHelper.ThrowHostServiceException<WmiServiceException>($"Failed to perform task {typeof(TRequest).Name}", response.Body.ExceptionBody, response.Body.ReturnCode);
            }

            return response;
        }
    }
}
