/*
 * End point for Unix domain sockets, named by a file path. Serialize lays out the address as two
 * family bytes, then the path in the default encoding, then a terminating zero. Create reverses
 * this by reading path bytes after the family until the first zero. Equality, hashing and ToString
 * all use the path string alone.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Brirario.Interprocess
{
    public class IPCEndPoint : EndPoint
    {
        private readonly string _filename;

        public IPCEndPoint(string filename)
        {
            // Null and empty paths are rejected, so Filename always holds text.
            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }

            if (filename == "")
            {
                throw new ArgumentException("Cannot be empty.", "filename");
            }

            _filename = filename;
        }

        public string Filename
        {
            get { return _filename; }
        }

        public override AddressFamily AddressFamily
        {
            get { return AddressFamily.Unix; }
        }

        public override EndPoint Create(SocketAddress socketAddress)
        {
            // Size 2 is the family field alone, with no path: a client that did not bind a
            // file. It is named by this end point's path.
            if (socketAddress.Size <= 2)
            {
                return new IPCEndPoint(_filename);
            }

            // Example: size 7 holding 'a', 'b' and three zeros after the family gives a 5-byte
            // array; the loop stops at index 2 and the path is "ab". A zero right after the family
            // gives an empty path, which the constructor rejects.
            int length = socketAddress.Size - 2;
            byte[] address_array = new byte[length];

            for (int i = 0; i < address_array.Length; i++)
            {
                address_array[i] = socketAddress[i + 2];

                if (address_array[i] == 0)
                {
                    length = i;
                    break;
                }
            }

            return new IPCEndPoint(Encoding.Default.GetString(address_array, 0, length));
        }

        public override SocketAddress Serialize()
        {
            byte[] name_bytes = Encoding.Default.GetBytes(_filename);

            // For "ab" the size is 2 + 2 + 1 = 5.
            var socket_address = new SocketAddress(AddressFamily, (2 + name_bytes.Length) + 1);
            for (int i = 0; i < name_bytes.Length; i++)
            {
                socket_address[2 + i] = name_bytes[i];
            }

            socket_address[2 + name_bytes.Length] = 0;

            return socket_address;
        }

        public override string ToString()
        {
            return _filename;
        }

        public override int GetHashCode()
        {
            return _filename.GetHashCode();
        }

        public override bool Equals(object o)
        {
            var n = o as IPCEndPoint;
            if (n == null)
                return false;

            return n._filename == this._filename;
        }
    }
}
