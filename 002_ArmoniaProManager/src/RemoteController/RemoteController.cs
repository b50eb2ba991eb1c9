/*
 * Runs a UDP listener on port 40405 on a background thread and raises MessageReceived with each
 * incoming datagram decoded as ASCII. StartWebServer starts the thread, and start binds the
 * socket, then loops, issuing one BeginReceiveFrom at a time and blocking on allDone until
 * onDataReceive or Stop signals it. All state is static and shared, including the receive buffer,
 * the last sender's endpoint that Send replies to, and the Running flag guarded by
 * m_isRunnerlocker.
 */
namespace ArmoniaProManager.RemoteController
{
    #region

    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using PowersoftSDK.ArmoniaProMan.Common.Model;
    using PowersoftSDK.Diagnostics.Logging;
    using PowersoftSDK.Events;

    #endregion

    public class RemoteController
    {
        private const int PORT = 40405;
        private static readonly IPEndPoint m_ipEndPoint;

        private static readonly object m_isRunnerlocker = new object();

        public static event MessageHandler MessageReceived;

        public static ManualResetEvent allDone = new ManualResetEvent(false);

        static RemoteController()
        {
            m_ipEndPoint = new IPEndPoint(IPAddress.Any, PORT);
        }

        #region Public Properties

        public static bool Running
        {
            get;
            set;
        }

        #endregion

        #region Public Methods and Operators

        #region Internal Methods and Operators

        /// <summary>
        /// The datagram goes to m_clientEndpoint, the sender of the most recently received
        /// datagram, and completes asynchronously in SendCallback.
        /// </summary>
        public static void Send(string data)
        {
            var byteData = Encoding.ASCII.GetBytes(data);

            m_serverSocket.BeginSendTo(byteData, 0, byteData.Length, SocketFlags.None, m_clientEndpoint, SendCallback, m_clientEndpoint);
        }

        private static void SendCallback(IAsyncResult ar)
        {
            try
            {
                var bytesSent = m_serverSocket.EndSendTo(ar);
                Console.WriteLine("Sent {0} bytes to client.", bytesSent);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        #endregion

        private static Socket m_serverSocket;
        /// <summary>
        /// Rewritten with the sender's address by each receive; before any datagram arrives it
        /// holds any address with port 0.
        /// </summary>
        private static EndPoint m_clientEndpoint= new IPEndPoint(IPAddress.Any, 0);
        /// <summary>
        /// One 32768-byte buffer shared by every receive; it is reused only after start has waited
        /// for the previous receive to finish.
        /// </summary>
        private static readonly byte[] m_byteData = new byte[0x8000];

        #region Methods

        private static void start()
        {
            try
            {
                m_serverSocket = new Socket(SocketType.Dgram, ProtocolType.Udp);
                m_serverSocket.Bind(m_ipEndPoint);
            }
            catch (Exception e)
            {
                // On a bind failure Running is never set to true and no receive loop starts.
                LogManager.WriteError(e.Message);
                m_serverSocket?.Dispose();
                return;
            }

            try
            {
                lock (m_isRunnerlocker)
                {
                    Running = true;
                }

                while (Running)
                {
                    // Checking Running and calling Reset under the same lock as Stop means a Stop
                    // before the Reset makes the loop break, and a Stop after it sets the event so
                    // WaitOne returns, so Stop's Set is never erased by a Reset.
                    lock (m_isRunnerlocker)
                    {
                        if (!Running)
                            break;
                        allDone.Reset();
                    }
                    LogManager.WriteInformation("Waiting for a connection...");
                    m_serverSocket.BeginReceiveFrom(m_byteData, 0, m_byteData.Length, SocketFlags.None, ref m_clientEndpoint, onDataReceive, m_ipEndPoint);
                    // Returns when onDataReceive completes, since its finally always sets the
                    // event, or when Stop is called.
                    allDone.WaitOne();
                }
            }
            catch (Exception e)
            {
                LogManager.WriteError(e.Message);
            }

            m_serverSocket.Close();
            m_serverSocket.Dispose();
        }

        private static void onDataReceive(IAsyncResult ar)
        {
            try
            {
                m_serverSocket.EndReceiveFrom(ar, ref m_clientEndpoint);
                // Trimming drops the zero padding left by the cleared buffer, and the clear stops
                // an earlier longer message from leaking in: "ABCDE" followed by "XY" would
                // otherwise decode as "XYCDE".
                var message = Encoding.ASCII.GetString(m_byteData).TrimEnd('\0');
                Array.Clear(m_byteData, 0, m_byteData.Length);
                OnReceived(message);
            }
            catch (Exception e)
            {
                // After Stop the closed socket makes a pending receive fail, and such errors are
                // not logged.
                if (Running)
                    LogManager.WriteError(e.Message);
            }
            finally
            {
                allDone.Set();
            }
        }

        private static void OnReceived(string content)
        {
            OnMessageReceived(new EventArgsWrapper<string>(content));
            // The count is characters after trimming, which for ASCII equals the payload bytes.
            Console.WriteLine("Read {0} bytes from socket. \n Data : {1}", content.Length, content);
        }

        private static Thread m_workerThread;

        public static void StartWebServer()
        {
            m_workerThread = new Thread(new ThreadStart(start));
            m_workerThread.Start();
        }

        public static void Stop()
        {
            lock (m_isRunnerlocker)
            {
                Running = false;
                allDone.Set();
            }
        }

        /// <summary>
        /// Raises the <see cref="MessageReceived" /> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgsWrapper{T}" /> instance containing the event data.</param>
        protected static void OnMessageReceived(EventArgsWrapper<string> e)
        {
            // The local copy keeps the null check and the call on the same delegate if subscribers
            // change between them.
            MessageHandler handler = MessageReceived;
            if (handler != null)
            {
                handler(e);
            }
        }
        #endregion
        #endregion
    }
}
