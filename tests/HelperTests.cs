/*
 * Covers the smaller helpers: the XML manifest round trip, the answer dialog, ping, the
 * single-instance check and the web client timeout. Several of them run against the real
 * environment: a message loop, name resolution and loopback sockets.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Windows.Forms;
using ixvatro.autoupdate.logic;
using Xunit;

namespace updatelogic.Tests
{
    public class HelperTests
    {
        [Fact]
        public void XmlSerializerRoundTripsTheManifestAndRefusesAnotherRoot()
        {
            UpdateInfo info = new UpdateInfo { Version = "2.0", PreVersion = "1.0", Executer = "a.exe", UpdateSelf = true, Package = new Package { Name = "p.zip", Signature = "AB" }, PackageAll = new Package { Name = "all.zip" } };

            UpdateInfo read = XmlSerializerUtil.XmlDeserialize<UpdateInfo>(XmlSerializerUtil.XmlSerialize(info));

            Assert.Equal("2.0", read.Version);
            Assert.Equal("1.0", read.PreVersion);
            Assert.Equal("a.exe", read.Executer);
            Assert.True(read.UpdateSelf);
            Assert.Equal("AB", read.Package.Signature);
            Assert.Equal("all.zip", read.PackageAll.Name);
            // A document whose root is Package is refused when UpdateInfo is expected.
            Assert.Throws<InvalidOperationException>(() => XmlSerializerUtil.XmlDeserialize<UpdateInfo>(XmlSerializerUtil.XmlSerialize(new Package())));
        }

        [Fact]
        public void GetUserResponseReturnsTheClickedButton()
        {
            // The dialog is modal, so this Windows Forms timer ticks through its message loop
            // every 200 ms until a form is open, then answers Yes. The dialog must therefore be a
            // Form listed in Application.OpenForms.
            Timer click = new Timer { Interval = 200 };
            click.Tick += delegate
            {
                if (Application.OpenForms.Count > 0)
                {
                    click.Stop();
                    Application.OpenForms[0].DialogResult = DialogResult.Yes;
                }
            };
            click.Start();

            Assert.Equal(DialogResult.Yes, MessageBoxHelper.GetUserResponse("?", "title"));
        }

        [Fact]
        public void PingAnswersForLoopbackAndNotForAnUnknownName()
        {
            Assert.True(ServerCheck.Ping("127.0.0.1"));
            // Names under .invalid never resolve.
            Assert.False(ServerCheck.Ping("no-such-host.invalid"));
        }

        [Fact]
        public void CheckForOtherAppIsFalseForTheFirstCallerOnly()
        {
            //与升级程序一样在没有同步上下文时调用：xunit 的上下文会一直等待后台线程结束
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            string name = Guid.NewGuid().ToString("N");
            Assert.False(SingleInstanceApp.CheckForOtherApp(name));
            // A second call with the same fresh name must report another instance.
            Assert.True(SingleInstanceApp.CheckForOtherApp(name));
        }

        [Fact]
        public void MyWebClientTimesOutOnAServerThatNeverAnswers()
        {
            // The listener is started but never accepts or answers, so the client is left waiting
            // for a reply; port 0 picks a free port.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                MyWebClient client = new MyWebClient { Timeout = 1 };
                Assert.Throws<WebException>(() => client.DownloadString("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/"));
                // The request must fail within 0.5 to 5 seconds instead of hanging.
                Assert.InRange(watch.Elapsed.TotalSeconds, 0.5, 5);
            }
            finally
            {
                silent.Stop();
            }
        }
    }
}
