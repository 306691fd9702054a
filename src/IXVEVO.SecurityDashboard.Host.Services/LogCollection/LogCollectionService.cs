/*
 * Forwards log-bundle work to the system interface manager as request and response messages, each
 * request tagged with a new GUID from the factory. Collecting returns the bundle locations from
 * the response body, deleting sends the caller's list in the request body, and clearing sends a
 * request with no body set. Each call logs the request type before sending and the response type
 * with its metadata after the reply arrives.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;
using IXVEVO.SecurityDashboard.Host.Messaging.LogCollection;
using IXVEVO.SecurityDashboard.SystemInterfaces;


namespace IXVEVO.SecurityDashboard.Host.Services.LogCollection
{
	/// <inheritdoc cref="ILogCollection" />
	public sealed class LogCollectionService : ILogCollection
	{
		private readonly IGuidFactory _guidFactory;
		private readonly ISystemInterfaceManager _systemInterfaceManager;
		private readonly ILogger _logger;

		/// <summary>
		/// Creates a new instance of the LogCollectionService.
		/// </summary>
		public LogCollectionService(IGuidFactory guidFactory, ISystemInterfaceManager systemInterfaceManager, ILogger logger)
		{
			_guidFactory = guidFactory;
			_systemInterfaceManager = systemInterfaceManager;
			_logger = logger;
		}

		/// <inheritdoc />
		public async Task<IList<string>> CollectLogBundles()
		{
			// The GUID comes from the injected factory, so each request gets its own identifier.
			var request = new CollectBundleRequest(_guidFactory.CreateGuid());
			_logger.Debug("Sending {@Request}", request.GetType());
			var response = await _systemInterfaceManager.SendMessageAsync<CollectBundleRequest, CollectBundleResponse>(request).ConfigureAwait(false);
			_logger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

			// The list is returned as the response holds it, with no check for null or empty.
			return response.Body.Locations;
		}

		/// <inheritdoc />
		public async Task DeleteLogBundles(IList<string> logBundles)
		{
			// The caller's list is placed in the body as given, without being checked.
			var request = new DeleteBundleRequest(_guidFactory.CreateGuid())
			{
				Body = new DeleteBundleRequestBody()
				{
					LogBundles = logBundles
				}
			};
			_logger.Debug("Sending {@Request}", request.GetType());
			var response = await _systemInterfaceManager.SendMessageAsync<DeleteBundleRequest, DeleteBundleResponse>(request).ConfigureAwait(false);
			_logger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);
		}

		/// <inheritdoc />
		public async Task ClearLogFiles()
		{
			var request = new ClearLogsRequest(_guidFactory.CreateGuid());
			_logger.Debug("Sending {@Request}", request.GetType());
			// The response is used only for logging; nothing from its body is returned.
			var response = await _systemInterfaceManager.SendMessageAsync<ClearLogsRequest, ClearLogsResponse>(request).ConfigureAwait(false);
			_logger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);
		}
	}
}
