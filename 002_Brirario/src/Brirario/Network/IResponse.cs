/*
 * Write side of an HTTP response: status code, content as text, JSON or bytes, content type,
 * headers, and a compression flag.
 */
using System.Net;
using Brirario.Json;

namespace Brirario.Network
{
	public interface IResponse
	{
		bool Compress
		{
			get;
			set;
		}

		void SetStatusCode(HttpStatusCode value);

		void SetStatusCode(int value);

		void SetContent(string value);

		void SetContent(JValue value);

		void SetContent(byte[] data);

		void SetContentType(string type);

		void SetHeaderValue(string name, string value);
	}
}
