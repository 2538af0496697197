/*
 * Lazily parses a request's body stream into a JObject on the first read of Data and caches it.
 * Any exception while parsing yields JObject.Empty instead.
 */
using System;
using Brirario.Json;

namespace Brirario.Network {
	public class JObjectBodyParser {
		public JObject Data {
			get {
				if(_data == null) {
					try {
						_data = JsonParser.ParseObject(_request.Stream);
					} catch(Exception) {
						_data = JObject.Empty;
					}
				}

				return _data;
			}
		}
		
		public JObjectBodyParser(IRequest request) {
			_request = request;
		}
		
		IRequest _request;
		JObject _data;
	}
}
