using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Zalmetix.RTP.Native.Client
{
    /// <summary>
    /// Per-connection receive state passed as the async state, since the receive callback is static.
    /// </summary>
    public class StateObject
    {
        // Client socket.
        public Socket workSocket = null;
        // Size of receive buffer.
        public const int BufferSize = 1500;
        // Receive buffer.
        public byte[] buffer = new byte[BufferSize];
        // Received data length
        public int count;
        public IConnectionHandler handler;
        public IConnectionToken token;
    }

    public class RtpClientAdapter
    {
        public RtpClientAdapter(IConnectionHandler genericHandler)
        {
            this.genericHandler = genericHandler;
            this.genericHandler.OnSendBuffer += genericHandler_OnSendBuffer;
            genericHandler.OnCloseConnection += GenericHandler_OnCloseConnection;
            this.state = new StateObject();
            this.state.handler = genericHandler;
        }

        private IConnectionHandler genericHandler = null;
        private Socket clientSocket = null;
        private IConnectionToken clientToken = null;
        private StateObject state = null;



        public void Connect(IPEndPoint endPoint, int timeoutMs)
        {
            connectDone.Reset();
            connectError = null;
            clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            clientSocket.BeginConnect(endPoint, new AsyncCallback(ConnectCallback), clientSocket);
            // If EndConnect throws, the callback keeps the error and sets the event, so a refused
            // connection surfaces here at once with its own message.
            if (!connectDone.WaitOne(timeoutMs))
            {
                clientSocket.Close();
                throw new Exception("Timeout waiting for connection");
            }
            if (connectError != null)
            {
                clientSocket.Close();
                throw new Exception("Connection failed: " + connectError.Message, connectError);
            }

            clientToken = new RtpClientToken(this.clientSocket);
            state.token = this.clientToken;
            state.workSocket = this.clientSocket;
            genericHandler.ConnectionOpened(clientToken);

            // The receive is posted only after ConnectionOpened returns, so the handler has its
            // token before any ReceiveBuffer call arrives on it.
            clientSocket.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);

        }

        public void Disconnect()
        {
            clientSocket.Shutdown(SocketShutdown.Both);
            clientSocket.Disconnect(false);
            clientSocket.Close();
            this.genericHandler.ConnectionClosed(clientToken);
        }
        /// <summary>
        /// One per adapter, so concurrent Connect calls on different instances do not reset or
        /// release each other's wait.
        /// </summary>
        private readonly ManualResetEvent connectDone = new ManualResetEvent(false);
        private Exception connectError = null;

        private class RtpClientToken : IConnectionToken
        {
            public RtpClientToken(Socket socket)
            {
                Connection = socket;
            }
            public int SessionId
            {
                // Always zero; one adapter carries a single session.
                get { return 0; }
            }

            public Socket Connection
            {
                get;
                set;
            }

            public object PendingFrame
            {
                get;
                set;
            }
        }
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                Socket client = (Socket)ar.AsyncState;
                // Complete the connection.
                client.EndConnect(ar);
                // Signal that the connection has been made.
                connectDone.Set();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                connectError = e;
                connectDone.Set();
            }
        }

        /// <summary>
        /// Errors are traced instead of rethrown so a failed disconnect does not propagate into the
        /// handler that raised the event.
        /// </summary>
        private void GenericHandler_OnCloseConnection(IConnectionToken token)
        {
            try
            {
                this.Disconnect();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
        }

        private void genericHandler_OnSendBuffer(IConnectionToken token, byte[] buffer, int offset, long len)
        {
            try
            {
                (token as RtpClientToken).Connection.Send(buffer, offset, (int)len, SocketFlags.None);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                throw;
            }
        }
        private static void ReceiveCallback(IAsyncResult ar)
        {
            // Retrieve the state object and the client socket 
            // from the asynchronous state object.
            StateObject state = (StateObject)ar.AsyncState;
            Socket client = state.workSocket;
            try
            {
                // Read data from the remote device.
                state.count = client.EndReceive(ar);
                // A zero-byte read means the peer finished sending; the connection is closed
                // rather than re-armed.
                if (state.count > 0)
                {
                    // The same buffer is reused for the next receive, so the handler must copy
                    // whatever it keeps before returning.
                    state.handler.ReceiveBuffer(state.token, state.buffer, 0, state.count);
                }
                else
                {
                    // The remote side closed the connection.
                    client.Shutdown(SocketShutdown.Both);
                    client.Disconnect(false);
                    client.Close();
                    state.handler.ConnectionClosed(state.token);
                    return;
                }

                // Re-arming only after the handler returns keeps callbacks for one connection
                // sequential and in stream order.
                client.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception ex)
            {

                // Shutting down can itself throw on an already-broken socket, e.g. after a reset;
                // the inner catch then closes it and tells the handler.
                try
                {
                    client.Shutdown(SocketShutdown.Both);
                    client.Disconnect(false);
                    client.Close();
                    state.handler.ConnectionClosed(state.token);
                    Trace.WriteLine(ex.ToString());

                }
                catch (Exception)
                {
                    client.Close();
                    state.handler.ConnectionClosed(state.token);
                }
            }

        }

    }

}
