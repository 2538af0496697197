using System;
using System.Collections.Generic;

namespace BestHTTP
{
    /// <summary>
    /// Processing protocol for an http request url.
    /// </summary>
    public enum SupportedProtocols
    {
        /// <summary>
        /// We don't know the protocol right now
        /// </summary>
        Unknown,
        
        /// <summary>
        /// http or https
        /// </summary>
        HTTP,
        
        /// <summary>
        /// ws or wss
        /// </summary>
        WebSocket,
        
        /// <summary>
        /// Server-Sent Events.
        /// </summary>
        ServerSentEvents
    }
}

namespace BestHTTP.Authentication
{
    /// <summary>
    /// Type of the authentications.
    /// </summary>
    public enum AuthenticationTypes
    {
        /// <summary>
        /// A custom authentication method.
        /// </summary>
        Unknown,
        
        /// <summary>
        /// A Basic authentication.
        /// </summary>
        Basic,
        
        /// <summary>
        /// A Digest authentication.
        /// </summary>
        Digest
    }
}


namespace BestHTTP.Decompression.Zlib
{
    /// <summary>
    /// Chooses whether the zlib stream compresses or decompresses.
    /// </summary>
    public enum CompressionMode
    {
        Compress,
        Decompress
    }
    
    /// <summary>
    /// Deflate strategies. The explicit values 0, 1 and 2 match the zlib strategy constants.
    /// </summary>
    public enum CompressionStrategy
    {
        Default         = 0,
        Filtered        = 1,
        HuffmanOnly     = 2
    }
    
    /// <summary>
    /// Result of processing one deflate block, which decides whether compression continues, flushes
    /// or stops.
    /// </summary>
    internal enum BlockState
    {
        NeedMore        = 0,      // block not completed, need more input or more output
        BlockDone       = 1,      // block flush performed
        FinishStarted   = 2,      // finish started, need only more output at next deflate
        FinishDone      = 3       // finish done, accept no more input or output
    }

    /// <summary>
    /// Deflate variant: Store copies data without compressing, while Fast and Slow trade speed
    /// against ratio.
    /// </summary>
    internal enum DeflateFlavor
    {
        Store,
        Fast,
        Slow
    }
    
    /// <summary>
    /// Flush behaviour, ordered from weakest to strongest. Finish ends the stream.
    /// </summary>
    public enum FlushType
    {
        None,
        Partial,
        Sync,
        Full,
        Finish
    }
    
    /// <summary>
    /// Stream framing. The distinct values 1950, 1951 and 1952 keep the three formats from being
    /// mistaken for small integer codes.
    /// </summary>
    internal enum ZlibStreamFlavor
    {
        ZLIB = 1950,
        DEFLATE = 1951,
        GZIP = 1952 
    }
}

namespace BestHTTP.Extensions
{
    /// <summary>
    /// Implemented by objects that need a periodic tick. The dif argument is the time elapsed since
    /// the previous update.
    /// </summary>
    public interface IHeartbeat
    {
        void OnHeartbeatUpdate(TimeSpan dif);
    }
}

namespace BestHTTP
{
    /// <summary>
    /// A protocol handler driven by the update loop.
    /// </summary>
    public interface IProtocol
    {
        /// <summary>
        /// We are closed or aborted and we can be removed from the manager's list.
        /// </summary>
        bool IsClosed { get; }

        /// <summary>
        /// This function will be called in every update cycle and processes data events.
        /// </summary>
        void HandleEvents();
    }
}


namespace BestHTTP
{
    /// <summary>
    /// Raised when a connection becomes free for reuse.
    /// </summary>
    internal delegate void HTTPConnectionRecycledDelegate(ConnectionBase conn);

    /// <summary>
    /// Invoked when a request finishes. The response argument may be absent when the request
    /// failed.
    /// </summary>
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    /// <summary>
    /// Reports the bytes received so far and the expected total.
    /// </summary>
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

    /// <summary>
    /// Reports the bytes sent so far and the total to send.
    /// </summary>
    public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);

    /// <summary>
    /// Runs just before the headers are written, which allows last changes to the request.
    /// </summary>
    public delegate void OnBeforeHeaderSendDelegate(HTTPRequest req);

    /// <summary>
    /// Its bool return decides whether the redirect to redirectUri is followed.
    /// </summary>
    public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);

    /// <summary>
    /// Called once per header, with all the values of that header.
    /// </summary>
    public delegate void OnHeaderEnumerationDelegate(string header, List<string> values);

    /// <summary>
    /// To be able to backtrack from server close/connction reuse (because of server limitations) first we have to cache the causes:
    /// </summary>
    enum RetryCauses
    {
        /// <summary>
        /// No retry is needed.
        /// </summary>
        None,

        /// <summary>
        /// Controlled reconnect by the plugin.
        /// </summary>
        Reconnect,

        /// <summary>
        /// Server send an 401 Unauthorized status and Authenticator handled it.
        /// </summary>
        Authenticate,

        /// <summary>
        /// Server send an 407 Proxy Authentication Required status and ProxyAuthenticator handled it.
        /// </summary>
        ProxyAuthenticate
    }
}

namespace BestHTTP.Forms
{
    /// <summary>
    /// Possible fom usages.
    /// </summary>
    public enum HTTPFormUsage
    {
        /// <summary>
        /// To be determined automatically.
        /// </summary>
        Automatic,

        /// <summary>
        /// Generates an UrlEncoded form.
        /// </summary>
        UrlEncoded,

        /// <summary>
        /// Generates a MultiPart form.
        /// </summary>
        Multipart,

        /// <summary>
        /// Generates a form containing a JSon string
        /// </summary>
        RawJSon,

        /// <summary>
        /// Generates either an UrlEncoded or a Multipart form wrapped in a WWWForm class. 
        /// </summary>
        Unity
    }
}
