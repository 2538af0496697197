/*
 * Base for one side of a socket link: subclasses override OnMessage and OnClose, while Send and
 * SendAsync turn a string into ASCII bytes and write them to the Socket that other code in the
 * assembly assigns. Both sends return silently when no socket is set or it is not connected.
 */
using System;
using System.Net.Sockets;
using System.Text;
using Brirario.Logging;

namespace Brirario.Interprocess
{
    public abstract class IPCBehaviour
    {
        private static readonly ILog log = LogSystem.GetLogger<IPCBehaviour>();

        internal Socket Socket { get; set; }

        public virtual void OnMessage(string data) { }

        public virtual void OnClose() { }

        public void Send(string data)
        {
            if (Socket == null || !Socket.Connected)
                return;

            // Characters outside ASCII are sent as '?'.
            var buffer = Encoding.ASCII.GetBytes(data);
            Socket.Send(buffer);
        }

        public void SendAsync(string data)
        {
            if (Socket == null || !Socket.Connected)
                return;
            var buffer = Encoding.ASCII.GetBytes(data);
            Socket.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, SendCallback, Socket);
        }

        private void SendCallback(IAsyncResult ar)
        {
            if (Socket == null || !Socket.Connected)
                return;

            try
            {
                Socket.EndSend(ar);
            }
            catch (Exception e)
            {
                log.Warn(e.Message);
            }
        }
    }
}
