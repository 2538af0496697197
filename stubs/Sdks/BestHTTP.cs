// Stand-in for the Best HTTP types that the vendored BestHTTP/HTTPEnums.cs names in its delegates; the game sends no request through them.
namespace BestHTTP
{
    public class HTTPRequest { }
    public class HTTPResponse { }
    public class ConnectionBase { }
}
