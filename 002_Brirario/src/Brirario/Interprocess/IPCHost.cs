using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DradeLio;
using Brirario.Logging;

namespace Brirario.Interprocess
{
	/// <summary>
	/// Listens on a Unix domain socket file and gives each accepted connection its own behaviour
	/// instance, built from the type set by SetBehaviour.
	/// </summary>
	public class IPCHost : IService
	{
		private static readonly ILog log = LogSystem.GetLogger<IPCHost>();
		private Socket _socket;
		private readonly ManualResetEvent _listenLock = new ManualResetEvent(false);

		public string RootLocation { get; set; }
		public string ServiceName { get; set; }
		/// <summary>
		/// Example: with the defaults from Initialize this is "/tmp/brirario.sock".
		/// </summary>
		private string SocketFile { get { return RootLocation + "/" + ServiceName + ".sock"; } }

		#region private classes

		private class StateObject
		{
			/// <summary>
			/// Receive chunk size; longer messages arrive across several callbacks and are joined
			/// in StringBuilder.
			/// </summary>
			public byte[] buffer = new byte[1024];
			public StringBuilder StringBuilder = new StringBuilder();
			public IPCBehaviour Behaviour;
			public Socket Socket;
		}

		#endregion

		void IService.Initialize()
		{
			RootLocation = "/tmp";
			ServiceName = "brirario";
		}

		private Type _behaviourType;
		/// <summary>
		/// Only the type is stored; a fresh instance is created per connection in OnAccept, hence
		/// the new() constraint.
		/// </summary>
		public void SetBehaviour<T>() where T : IPCBehaviour, new()
		{
			_behaviourType = typeof(T);
		}

		public void Start()
		{
			// A second Start while running does nothing.
			if (_socket != null)
				return;
			_socket = CreateSocket();
			// Backlog of up to 100 pending connections.
			_socket.Listen(100);
			ThreadPool.QueueUserWorkItem(Listener);
			log.Info("Interprocess communicator started...");
		}

		public void Stop()
		{
			if (_socket == null)
				return;

			// A one-byte send is attempted before closing; any failure is only logged so the
			// socket is still closed and cleared.
			var dummyBuffer = new byte[] { 0x00 };
			try
			{
				var sent = _socket.Send(dummyBuffer);
				if (sent != dummyBuffer.Length)
					throw new IOException("Blocking send did not send entire buffer");
			}
			catch (Exception ex)
			{
				log.Error("Error sending shutdown to IPC socket: " + ex.Message);
			}

			_socket.Close();
			// Clearing the field ends the Listener loop on its next check.
			_socket = null;
		}

		private Socket CreateSocket()
		{
			var endPoint = new IPCEndPoint(this.SocketFile);

			// A leftover socket file would make Bind fail, so it is probed first.
			if (File.Exists(this.SocketFile))
			{
				// Check if we can connect to the socket - if not, then it's stale, otherwise there's already a server running
				var client = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
				try
				{
					client.Connect(endPoint);
					client.Close();
					// Thrown inside the try but not a SocketException, so it escapes the catch and
					// aborts startup.
					throw new InvalidOperationException("There's already a server listening on " + this.SocketFile);
				}
				catch (SocketException)
				{
					// We couldn't connect to the existing socket, so delete it
				}

				// Reached only when the connect failed, so the file is treated as stale.
				File.Delete(this.SocketFile);
			}

			var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
			socket.Bind(endPoint);
			return socket;
		}

		private void Listener(object state)
		{
			// One accept is outstanding at a time; the event blocks this pool thread until
			// OnAccept signals.
			Socket listener;
			while ((listener = _socket) != null)
			{
				// Must be reset before BeginAccept, otherwise a fast accept could set it and the
				// reset would then lose that signal.
				_listenLock.Reset();
				log.Debug("Waiting for an IPC connection...");
				try
				{
					listener.BeginAccept(OnAccept, listener);
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				_listenLock.WaitOne();
			}
		}

		private void OnAccept(IAsyncResult ar)
		{
			// Signalled first so the listener can post the next accept while this connection is
			// being set up.
			_listenLock.Set();
			Socket socket;
			try
			{
				socket = ((Socket)ar.AsyncState).EndAccept(ar);
			}
			catch (Exception e) when (e is ObjectDisposedException || e is SocketException)
			{
				// Stop closed the listening socket while this accept was pending.
				return;
			}

			// Create the state object.
			StateObject state = new StateObject();
			state.Socket = socket;
			// Without a behaviour type the connection is still read, but messages are discarded.
			if (_behaviourType != null)
			{
				state.Behaviour = Activator.CreateInstance(_behaviourType) as IPCBehaviour;
				state.Behaviour.Socket = socket;
			}
			state.Socket.BeginReceive(state.buffer, 0, state.buffer.Length, 0, OnReceive, state);
		}

		private void OnReceive(IAsyncResult ar)
		{
			// Retrieve the state object and the handler socket
			// from the asynchronous state object.
			StateObject state = ar.AsyncState as StateObject;
			Socket socket = state.Socket;
			// Read data from the client socket.
			int bytesRead;
			try
			{
				bytesRead = socket.EndReceive(ar);
			}
			catch (SocketException)
			{
				// A peer that died or reset the connection is closed as one that closed it.
				bytesRead = 0;
			}
			// Zero bytes read means the peer closed the connection.
			if (bytesRead > 0)
			{
				// There  might be more data, so store the data received so far.
				state.StringBuilder.Append(Encoding.ASCII.GetString(state.buffer, 0, bytesRead));
				// Check for end-of-line. If it is not there, read 
				// more data.
				var content = state.StringBuilder.ToString();
				// Each line, newline included, is delivered as one message; the rest waits for more.
				int end;
				while ((end = content.IndexOf('\n')) != -1)
				{
					state.StringBuilder.Remove(0, end + 1);

					// A full message has arrived; hand it to the behaviour.
					if (state.Behaviour != null)
						state.Behaviour.OnMessage(content.Substring(0, end + 1));
					content = content.Substring(end + 1);
				}

				// Keep receiving.
				state.Socket.BeginReceive(state.buffer, 0, state.buffer.Length, 0, OnReceive, state);
			}
			else
			{
				// The behaviour is notified and detached before the socket is closed.
				if (state.Behaviour != null)
				{
					state.Behaviour.OnClose();
					state.Behaviour.Socket = null;
				}
				state.Socket.Close();
				state.Behaviour = null;
			}
		}
	}
}
