/*
 * Runs the remote controller's UDP server and sends it JSON requests over loopback. The tests
 * check that a request reaches the shell's root pane that manages its ID and that the pane's reply
 * comes back, and that stopping closes the server socket. They also check that requests which are
 * malformed, sent while signed out, or refused by the pane are logged and left unanswered. The
 * constructor signs in, starts a host with a shell holding the test pane, counts each datagram
 * through MessageReceived and waits for the server's listening log line. Dispose closes the
 * client, restores the previous log writer, stops the server, signs out and puts the client
 * endpoint back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using ArmoniaProManager.DataManager;
using Caliburn.Micro;
using PowersoftSDK.ArmoniaProMan.Common.Interfaces;
using PowersoftSDK.ArmoniaProMan.Common.Remote;
using PowersoftSDK.Events;
using PowersoftSDK.UI.ViewModels.WizardShell;
using PowersoftSDK.WebSDK.OAuth;
using PowersoftSDK.WebSDK.OAuth.Responses;
using Xunit;
using Controller = ArmoniaProManager.RemoteController.RemoteController;

namespace ArmoniaProManager.Tests.Program
{
    public class RemoteControllerTests : IDisposable
    {
        const int Port = 40405;
        /// <summary>
        /// ID 0 is read as INIT_DSP, as the logged warning for this request shows, so the request
        /// goes to the test pane.
        /// </summary>
        const string Request = "{\"ID\":0}";
        readonly RemotePane m_pane = new RemotePane();
        /// <summary>
        /// Incremented with Interlocked because the handler runs on the server's thread while the
        /// test reads the count.
        /// </summary>
        int m_handled;
        /// <summary>
        /// Created as a field initialiser so that it is already catching the log before the host
        /// starts in the constructor.
        /// </summary>
        readonly ProgramSupport.Log m_log = new ProgramSupport.Log();
        /// <summary>
        /// Bound to an ephemeral loopback port. The 5-second receive timeout turns a missing reply
        /// into a SocketException instead of a hang.
        /// </summary>
        readonly UdpClient m_client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)) { Client = { ReceiveTimeout = 5000 } };

        // Mono, unlike .NET Framework, does not map the IPv4 endpoint that the server's dual-mode socket (Socket(Dgram, Udp)) receives into:
        // the server is given the mapped form that .NET Framework uses.
        public RemoteControllerTests()
        {
            ClientEndpoint.SetValue(null, new IPEndPoint(IPAddress.Any.MapToIPv6(), 0));
            var shell = new PowersoftSDK.UI.ViewModels.Shell.Shell(null, null, null) { LoggedUserProvider = ProManagerLoggedUserProvider.Instance };
            shell.Browser.Roots.Add(m_pane);
            SignIn(true);
            ProgramSupport.StartHost(shell);
            // StartHost clears MessageReceived before the host starts, so this subscription comes
            // after any handler the host adds.
            Controller.MessageReceived += e => Interlocked.Increment(ref m_handled);
            // Waits until the server logs that it is listening, so that requests sent by the tests
            // are not lost before the socket is ready.
            Assert.True(SpinWait.SpinUntil(() => m_log.Lines.Contains("Information Waiting for a connection..."), 5000));
        }

        public void Dispose()
        {
            m_client.Close();
            m_log.Dispose();
            ProgramSupport.StopRemoteController();
            SignIn(false);
            ClientEndpoint.SetValue(null, new IPEndPoint(IPAddress.Any, 0));
        }

        static FieldInfo ClientEndpoint => ProgramSupport.Field(typeof(Controller), "m_clientEndpoint");

        static void SignIn(bool signedIn)
        {
            SignInService.Istance.Account = signedIn ? new UserInfo { UserName = "tester" } : null;
            // Login runs with the account set or cleared and is waited on, so the login state is
            // settled before the next request is sent.
            ProManagerLoginManager.Instance.Login(false, CancellationToken.None).Wait();
        }

        void Send(string json)
        {
            var data = Encoding.ASCII.GetBytes(json);
            m_client.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, Port));
        }

        // The server hands each datagram to its handlers in turn: once this test's handler, the last, has counted it, Host's has handled it.
        void Received(int datagrams) => Assert.True(SpinWait.SpinUntil(() => m_handled >= datagrams, 5000));

        string Reply()
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            // from is overwritten with the sender's address; only the text is returned.
            return Encoding.ASCII.GetString(m_client.Receive(ref from));
        }

        [Fact]
        public void ARequestReachesThePaneThatManagesItAndItsReplyComesBack()
        {
            Send(Request);

            // The reply carries ID 0 with Result 1 and "done 1" from the pane's first processed
            // request, serialized with a null Tag.
            Assert.Equal("{\"ID\":0,\"Tag\":null,\"Result\":1,\"Message\":\"done 1\"}", Reply());
        }

        [Fact]
        public void StopClosesTheServerSocketSoThePortIsLetGo()
        {
            var server = (Socket)ProgramSupport.Field(typeof(Controller), "m_serverSocket").GetValue(null);

            ProgramSupport.StopRemoteController();

            // Reading LocalEndPoint on a closed socket throws ObjectDisposedException, which shows
            // that stopping closed it.
            Assert.Throws<ObjectDisposedException>(() => server.LocalEndPoint);
        }

        [Theory]
        [InlineData("{bad", true, true, "Error Received wrong json")]
        [InlineData(Request, true, false, "Warning Cannot manage request: INIT_DSP")]
        [InlineData(Request, false, true, null)]
        public void ARequestThatCannotBeManagedIsLoggedAndLeftUnanswered(string json, bool signedIn, bool accepted, string logged)
        {
            // Each case sends the rejected request and waits until it has been handled, then sends
            // a good one while signed in and accepted. A reply ending in "done 1" proves the pane
            // processed nothing before it. The log must then hold the expected line, or, in the
            // signed-out case, no line other than Information.
            SignIn(signedIn);
            m_pane.Accepts = accepted;
            Send(json);
            Received(1);
            SignIn(true);
            m_pane.Accepts = true;
            Send(Request);

            Assert.EndsWith("\"done 1\"}", Reply());
            var problems = m_log.Lines.Where(line => !line.StartsWith("Information")).ToList();
            Assert.True(logged == null ? problems.Count == 0 : problems.Any(line => line.StartsWith(logged)), string.Join(Environment.NewLine, problems));
        }

        // A root pane of a plug-in that manages INIT_DSP and answers each request it processes.
        class RemotePane : WizardShellPane, ISupportRemoteControl, ISupportRemoteResponse
        {
            public RemotePane() : base(Guid.NewGuid()) { }
            int m_processed;
            public bool Accepts = true;
            public event EventHandler<EventArgsWrapper<BaseResponse>> ProcessRemoteMessageCompleted;
            public IEnumerable<RequestResponseID> RequestsManaged => new[] { RequestResponseID.INIT_DSP };

            /// <summary>
            /// Builds the request from the ID alone and ignores the JSON; Accepts alone decides
            /// whether it is valid.
            /// </summary>
            public bool ValidateRequest(RequestResponseID requestType, string json, out BaseRequest request)
            {
                request = new BaseRequest { ID = requestType };
                return Accepts;
            }

            /// <summary>
            /// Counts each processed request, so the nth reply carries "done n". It then raises the
            /// completion event with the request's ID and Result 1.
            /// </summary>
            public void ProcessRemoteMessage(BaseRequest request) =>
                ProcessRemoteMessageCompleted?.Invoke(this, new EventArgsWrapper<BaseResponse>(new BaseResponse { ID = request.ID, Result = 1, Message = "done " + ++m_processed }));

            public void UpdateResponse(int code, string message = null) { }
            public void Send(bool completed = true) { }
        }
    }
}
