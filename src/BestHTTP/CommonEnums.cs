using System;
using System.Collections.Generic;

namespace BestHTTP
{
    /// <summary>
    /// Called when a connection can be recycled.
    /// </summary>
    internal delegate void HTTPConnectionRecycledDelegate(ConnectionBase conn);

    /// <summary>
    /// States of a connection.
    /// </summary>
    internal enum HTTPConnectionStates
    {
        /// <summary>
        /// Initial is 0, so a newly created field of this type starts here. Later members take
        /// increasing values in declaration order.
        /// </summary>
        Initial,
        Processing,
        Redirected,
        Upgraded,
        WaitForProtocolShutdown,
        WaitForRecycle,
        Free,
        AbortRequested,
        TimedOut,
        Closed
    }

    /// <summary>
    /// HTTP request methods. More about it: http://en.wikipedia.org/wiki/Hypertext_Transfer_Protocol Methods
    /// </summary>
    public enum HTTPMethods : byte { Get, Head, Post, Put, Delete, Patch }

    /// <summary>
    /// State of the request.
    /// </summary>
    public enum HTTPRequestStates: int
    {
        /// <summary>
        /// Initial state of the request.
        /// </summary>
        Initial,

        /// <summary>
        /// This request is queued to process.
        /// </summary>
        Queued,

        /// <summary>
        /// The request is being processing.
        /// </summary>
        Processing,

        /// <summary>
        /// Finished processing the request.
        /// </summary>
        Finished,

        /// <summary>
        /// There was an error during the processing of the request. The Exception property may contain more information about the error.
        /// </summary>
        Error,

        /// <summary>
        /// The request aborted by the user.
        /// </summary>
        Aborted,

        /// <summary>
        /// The request didn't finished in the given time.
        /// </summary>
        ConnectionTimedOut,
        
        /// <summary>
        /// The request didn't finished in the given time.
        /// </summary>
        TimedOut
    }

    /// <summary>
    /// A protocol that handles its own events.
    /// </summary>
    public interface IProtocol
    {
        /// <summary>
        /// Tells callers whether the protocol has shut down, so they can stop driving it.
        /// </summary>
        bool IsClosed { get; }
        /// <summary>
        /// Lets the protocol process its own pending events on the caller's thread, as the
        /// interface summary describes.
        /// </summary>
        void HandleEvents();
    }

    /// <summary>
    /// Called after a header is added to the request and just before sending out it. It's called only once per redirection.
    /// </summary>
    public delegate void OnBeforeHeaderSendDelegate(HTTPRequest req);

    /// <summary>
    /// It's called before a redirection is sent.
    /// </summary>
    public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);

    /// <summary>
    /// This delegate is used to report the download progress of the request.
    /// </summary>
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);

    /// <summary>
    /// Called for every headers that the plugin receives during its objects life. Including 1xx responses.
    /// </summary>
    public delegate void OnHeaderEnumerationDelegate(string header, List<string> values);

    /// <summary>
    /// Called by the plugin when a request is finished either with a valid or invalid response.
    /// </summary>
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    /// <summary>
    /// This delegate is used to report the upload progress of the request.
    /// </summary>
    public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);

    /// <summary>
    /// Reasons a request may be retried.
    /// </summary>
    internal enum RetryCauses
    {
        /// <summary>
        /// None is 0, so a newly created field of this type means no retry is pending. The other
        /// members name which condition asked for a retry.
        /// </summary>
        None,
        Reconnect,
        Authenticate,
        ProxyAuthenticate
    }

    /// <summary>
    /// Identification list of the supported specialized protocols.
    /// </summary>
    public enum SupportedProtocols
    {
        /// <summary>
        /// Unknown protocol.
        /// </summary>
        Unknown,

        /// <summary>
        /// Standard HTTP/1 protocol.
        /// </summary>
        HTTP,

        /// <summary>
        /// WebSocket connection.
        /// </summary>
        WebSocket,

        /// <summary>
        /// Server-Sent Events.
        /// </summary>
        ServerSentEvents
    }
}
