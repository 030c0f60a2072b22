// Stand-in for the Windows Runtime app host: Windows.Foundation and Windows.Foundation.Collections.
using System.Collections.Generic;

namespace Windows.Foundation
{
    /// <summary>
    /// Event handler whose sender is typed.
    /// </summary>
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    /// <summary>
    /// Status handed to a completion handler.
    /// </summary>
    public enum AsyncStatus
    {
        Started,
        Completed,
        Canceled,
        Error
    }

    /// <summary>
    /// Handler called when an asynchronous operation completes.
    /// </summary>
    public delegate void AsyncOperationCompletedHandler<TResult>(IAsyncOperation<TResult> asyncInfo, AsyncStatus asyncStatus);

    /// <summary>
    /// An asynchronous operation with a completion handler.
    /// </summary>
    public interface IAsyncOperation<TResult>
    {
        AsyncOperationCompletedHandler<TResult> Completed { get; set; }
    }
}

namespace Windows.Foundation.Collections
{
    /// <summary>
    /// Message of string keys and values; a missing key reads as null.
    /// </summary>
    public sealed class ValueSet : Dictionary<string, object>
    {
        public new object this[string key]
        {
            get { return TryGetValue(key, out object value) ? value : null; }
            set { base[key] = value; }
        }
    }
}
