/*
 * Extension methods that fill byte arrays with cryptographic random bytes and convert byte arrays
 * to and from lowercase hex text.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Brirario.Utils{	
    public static class ByteArrayUtils {
        static readonly RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider();

        public static void Generate(this byte[] bytes) {
            rngCsp.GetBytes(bytes);
        }

        /// <summary>
        /// Writes two hex digits per byte, so {0x0A, 0xFF} gives "0aff" and an empty array gives an
        /// empty string.
        /// </summary>
        public static string Encode(this byte[] bytes) {
            StringBuilder hex = new StringBuilder(bytes.Length * 2);
            for(int i = 0; i < bytes.Length; i++) {
                hex.AppendFormat("{0:x2}", bytes[i]);
            }
    
            return hex.ToString();
        }
        
        public static byte[] Decode(this string hex) {
        	if(string.IsNullOrEmpty(hex)) {
        		return null;
        	}
        	
        	var len = hex.Length;
			byte[] bytes = new byte[len / 2];
			// Reads two characters at a time in base 16, so "0aff" gives {10, 255}. An odd length
			// makes the last Substring throw, and non-hex characters throw from Convert.ToByte.
			for (int i = 0; i < len; i += 2) {
				bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
			}
			
			return bytes;
        }
    }
}
