// Stand-in for the Windows Runtime app host: app-service connections, paired in process. A program listens for an
// app-service name; a connection opened to that name is paired with a new connection handed to the listener, and a
// message sent on one end is received on the other.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace Windows.ApplicationModel.AppService
{
    /// <summary>
    /// Result of opening a connection.
    /// </summary>
    public enum AppServiceConnectionStatus
    {
        Success,
        AppNotInstalled,
        AppUnavailable,
        AppServiceUnavailable,
        Unknown
    }

    /// <summary>
    /// Result of sending a response.
    /// </summary>
    public enum AppServiceResponseStatus
    {
        Success,
        Failure
    }

    /// <summary>
    /// One end of a connection to an app service.
    /// </summary>
    public sealed class AppServiceConnection
    {
        private static readonly ConcurrentDictionary<string, Action<AppServiceConnection>> Listeners = new ConcurrentDictionary<string, Action<AppServiceConnection>>();

        private AppServiceConnection peer;

        public string AppServiceName { get; set; }

        public string PackageFamilyName { get; set; }

        public event TypedEventHandler<AppServiceConnection, AppServiceRequestReceivedEventArgs> RequestReceived;

        public event TypedEventHandler<AppServiceConnection, AppServiceClosedEventArgs> ServiceClosed;

        /// <summary>
        /// Hands the other end of each connection opened to the app-service name to the listener.
        /// </summary>
        public static void Listen(string appServiceName, Action<AppServiceConnection> connected)
        {
            Listeners[appServiceName] = connected;
        }

        public Task<AppServiceConnectionStatus> OpenAsync()
        {
            if (AppServiceName == null || !Listeners.TryGetValue(AppServiceName, out Action<AppServiceConnection> connected))
            {
                return Task.FromResult(AppServiceConnectionStatus.AppServiceUnavailable);
            }

            peer = new AppServiceConnection { AppServiceName = AppServiceName, PackageFamilyName = PackageFamilyName, peer = this };
            connected(peer);
            return Task.FromResult(AppServiceConnectionStatus.Success);
        }

        public Task<AppServiceResponse> SendMessageAsync(ValueSet message)
        {
            var request = new AppServiceRequest(message);
            peer?.RequestReceived?.Invoke(peer, new AppServiceRequestReceivedEventArgs(request));
            return request.Response.Task;
        }
    }

    /// <summary>
    /// A request received on a connection.
    /// </summary>
    public sealed class AppServiceRequestReceivedEventArgs
    {
        internal AppServiceRequestReceivedEventArgs(AppServiceRequest request)
        {
            Request = request;
        }

        public AppServiceRequest Request { get; }
    }

    /// <summary>
    /// A message to answer; the answer completes the sender's SendMessageAsync.
    /// </summary>
    public sealed class AppServiceRequest
    {
        internal AppServiceRequest(ValueSet message)
        {
            Message = message;
        }

        internal TaskCompletionSource<AppServiceResponse> Response { get; } = new TaskCompletionSource<AppServiceResponse>();

        public ValueSet Message { get; }

        public IAsyncOperation<AppServiceResponseStatus> SendResponseAsync(ValueSet message)
        {
            Response.TrySetResult(new AppServiceResponse(message));
            return new CompletedOperation<AppServiceResponseStatus>();
        }
    }

    /// <summary>
    /// The answer to a message.
    /// </summary>
    public sealed class AppServiceResponse
    {
        internal AppServiceResponse(ValueSet message)
        {
            Message = message;
        }

        public ValueSet Message { get; }
    }

    /// <summary>
    /// Why a connection closed.
    /// </summary>
    public sealed class AppServiceClosedEventArgs
    {
    }

    /// <summary>
    /// An operation that has already completed; a handler set later is called at once.
    /// </summary>
    internal sealed class CompletedOperation<TResult> : IAsyncOperation<TResult>
    {
        private AsyncOperationCompletedHandler<TResult> completed;

        public AsyncOperationCompletedHandler<TResult> Completed
        {
            get { return completed; }
            set
            {
                completed = value;
                value?.Invoke(this, AsyncStatus.Completed);
            }
        }
    }
}
