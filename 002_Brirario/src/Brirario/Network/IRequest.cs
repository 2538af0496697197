/*
 * Read-only view of an incoming HTTP request: its method, URL, remote endpoint, encoding, header
 * names, body stream, and header lookup by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Brirario.Network
{
	public interface IRequest
	{
		Encoding ContentEncoding
		{
			get;
		}

		string HttpMethod
		{
			get;
		}

		Uri Url
		{
			get;
		}

		string RemoteEndPoint
		{
			get;
		}

		IEnumerable<string> Headers
		{
			get;
		}

		Stream Stream
		{
			get;
		}

		string GetHeaderValue(string header);
	}
}
