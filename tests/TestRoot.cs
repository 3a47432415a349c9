/*
 * Sets up a temporary install root and a local HTTP server for the AutoUpdateHelper tests, and
 * serves as the helper's UI. The constructor lays out App.1.0, copies the launcher and update.exe
 * from the stubs folder, picks a free loopback port, writes the ini and starts serving
 * ServerFolder. Publish places a package and manifest there, Init binds a helper to the root, and
 * WaitArgs and Exited show what the helper launched and when it finished.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ixvatro.autoupdate.logic;

namespace updatelogic.Tests
{
    /// <summary>
    /// 临时安装目录（App.1.0、jre/bin 下的启动器替身、根目录的 update.exe 替身）和 127.0.0.1 上的升级服务器
    /// </summary>
    public class TestRoot : IAutoUpdateUI, IDisposable
    {
        /// <summary>
        /// The space in the name puts a space into every path given to launched programs.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "updatelogic " + Guid.NewGuid().ToString("N"));
        public readonly string ServerFolder;
        public readonly string Uri;
        public readonly string Launcher;
        public readonly ManualResetEvent Exited = new ManualResetEvent(false);
        public int ExitCount;
        private HttpListener _listener = new HttpListener();

        public TestRoot()
        {
            ServerFolder = Path.Combine(Root, "server");
            Directory.CreateDirectory(ServerFolder);
            Directory.CreateDirectory(Path.Combine(Root, "App.1.0"));
            File.WriteAllText(Path.Combine(Root, "App.1.0", "oatos-client.jar"), "jar1");
            File.WriteAllText(Path.Combine(Root, "App.1.0", "testclient.exe"), "exe1");
            File.WriteAllText(Path.Combine(Root, "App.1.0", "only-in-1.0.txt"), "1.0");
            Directory.CreateDirectory(Path.Combine(Root, "jre", "bin"));
            string stubs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs");
            Launcher = Path.Combine(Root, "jre", "bin", "oatos_client.exe");
            File.Copy(Path.Combine(stubs, "oatos_client.exe"), Launcher);
            File.Copy(Path.Combine(stubs, "update.exe"), Path.Combine(Root, "update.exe"));

            // Port 0 lets the system choose a free port, which is released and then handed to
            // HttpListener.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Uri = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            _listener.Prefixes.Add(Uri);
            _listener.Start();
            WriteIni("1.0", "");
            _listener.BeginGetContext(Serve, null);
        }

        public string Ini
        {
            get { return Path.Combine(Root, "autoupdate.ini"); }
        }

        public void WriteIni(string version, string uri)
        {
            // An empty uri means this server; Version=9.9 under [group] is only seen by a reader
            // that runs past the first group.
            File.WriteAllText(Ini, ";settings\r\nUpdateUri=" + (uri == "" ? Uri : uri) + "\r\nAppFolder=App\r\nVersion=" + version +
                "\r\nExecuter=testclient.exe\r\nBackgroudImageUri=" + Uri + "bg.png\r\n\r\n[group]\r\nVersion=9.9\r\n");
        }

        //在服务器目录打包 source，写出版本信息
        public UpdateInfo Publish(string source, string version, string preVersion, bool updateSelf)
        {
            string zip = Path.Combine(ServerFolder, version + ".zip");
            FileHelper.ZipDir(source, zip);
            Package package = new Package { Name = version + ".zip", Signature = FileHelper.GetMD5(zip) };
            UpdateInfo info = new UpdateInfo { Version = version, PreVersion = preVersion, Executer = "testclient.exe", UpdateSelf = updateSelf, Package = package, PackageAll = package };
            File.WriteAllText(Path.Combine(ServerFolder, MyConstants.ManifestFile), XmlSerializerUtil.XmlSerialize(info));
            return info;
        }

        public AutoUpdateHelper Init()
        {
            AutoUpdateHelper helper = new AutoUpdateHelper();
            helper.Init(this, Root, "autoupdate.ini");
            return helper;
        }

        //等待替身程序写下参数
        public string WaitArgs(string stub)
        {
            string file = stub + ".args";
            // Polls up to 100 times, every 100 ms; if the file never appears, ReadAllText throws.
            // The extra sleep gives the writer time to finish.
            for (int i = 0; i < 100 && !File.Exists(file); i++)
            {
                Thread.Sleep(100);
            }
            Thread.Sleep(100);
            return File.ReadAllText(file).Trim();
        }

        //Mono 的 GetContext 在 Close 后不返回，留下的线程会在卸载 AppDomain 时使测试进程崩溃，所以用异步回调
        private void Serve(IAsyncResult result)
        {
            // Any failure, such as EndGetContext after Dispose has closed the listener, ends the
            // callback quietly.
            try
            {
                HttpListenerContext context = _listener.EndGetContext(result);
                // Asking for the next request before serving this one keeps the server answering
                // until Dispose.
                _listener.BeginGetContext(Serve, null);
                string file = Path.Combine(ServerFolder, context.Request.Url.AbsolutePath.TrimStart('/'));
                // Paths map to files under ServerFolder; a missing file gets 404 with an empty
                // body.
                context.Response.StatusCode = File.Exists(file) ? 200 : 404;
                if (File.Exists(file))
                {
                    byte[] data = File.ReadAllBytes(file);
                    context.Response.OutputStream.Write(data, 0, data.Length);
                }
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        public void ChangeProgress(int progressPercentage)
        {
        }

        public void ChangeProgress(long getBytes, long totalBytes)
        {
        }

        public void Exit()
        {
            // Exit can be called off the test thread, hence the atomic count and the event that
            // tests wait on.
            Interlocked.Increment(ref ExitCount);
            Exited.Set();
        }

        public void ShowMessage(string messge)
        {
        }

        public void Dispose()
        {
            _listener.Close();
            Directory.Delete(Root, true);
        }
    }
}
