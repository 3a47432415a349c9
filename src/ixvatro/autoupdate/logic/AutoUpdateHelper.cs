/*
 * Drives a client update from start to finish. Init reads the update address, app folder, version
 * and executable name from an INI file and clears temporary files left in the root folder.
 * CheckUpdate downloads and deserializes the server manifest and compares versions.
 * DownLoadPackage then fetches a package asynchronously, and its completion handler verifies the
 * MD5, stops running client processes, unpacks into a new version folder, saves the new version to
 * the config and relaunches the client. CheckUpdate must run before DownLoadPackage, because it
 * sets _updateInfo and _executerExists, which IsUpgrade reads to choose between the incremental
 * package and the full one.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net;
using ixvatro.disk.common;
using ixvatro.disk.common.inilib;

namespace ixvatro.autoupdate.logic
{
    public class AutoUpdateHelper
    {
        /// <summary>
        /// Receives status messages and progress, and gets the final Exit call from StartMainApp.
        /// </summary>
        private IAutoUpdateUI _updateForm;
        /// <summary>
        /// Loaded in Init and written back in the completion handler, where the new executer and
        /// version are saved so the next start uses the new folder.
        /// </summary>
        private IniFile _config;
        private string _rootFolder;

        /// <summary>
        /// Base address for the manifest and the packages; Init makes it end with "/" so file names
        /// can be appended directly.
        /// </summary>
        private string _updateUri;

        //放程序的目录名
        private string _appFolder;
        /// <summary>
        /// Installed version as read from config; with _appFolder it names the current version
        /// folder, and it is compared with the server Version and PreVersion.
        /// </summary>
        private string _version;
        private string _executer;
        /// <summary>
        /// Set by CheckUpdate; false forces an update and makes IsUpgrade pick the full package.
        /// </summary>
        private bool _executerExists;
        private string _backgroudImageUri;

        //下载到本地的文件
        private string _tempPackage;
        /// <summary>
        /// Server manifest, set only when CheckUpdate finds the downloaded file; the download and
        /// completion steps dereference it.
        /// </summary>
        private UpdateInfo _updateInfo;

        public AutoUpdateHelper()
        {
           
        }

        /// <summary>
        /// Must be called before any other method. A configFile that exists as given is used
        /// directly; otherwise it is looked up under rootFolder.
        /// </summary>
        public void Init(IAutoUpdateUI form, string rootFolder, string configFile)
        {
            _updateForm = form;
            _rootFolder = rootFolder;

            //使自动升级功能也能直接在eclipse下发布
            if(File.Exists(configFile))
            {
                _config = IniFile.Load(configFile, ";未指定配置项");
            }
            else
            {
                _config = IniFile.Load(Path.Combine(rootFolder, configFile), ";未指定配置项");
            }
         
            _updateUri = _config.NoSection.GetEntry(MyConstants.KeyUpdateUri).Value;
            // Example: a base ending in "update" becomes "update/", so the manifest address is
            // simply the base plus the file name.
            if (!_updateUri.EndsWith("/"))
            {
                _updateUri += "/";
            }
            _appFolder = _config.NoSection.GetEntry(MyConstants.KeyAppFolder).Value;

            _version = _config.NoSection.GetEntry(MyConstants.KeyVersion).Value;
            _executer = _config.NoSection.GetEntry(MyConstants.KeyExecuter).Value;
            _backgroudImageUri = _config.NoSection.GetEntry(MyConstants.KeyBackgroudImageUri).Value;

            //清除临时文件
            foreach (string filename in Directory.GetFiles(rootFolder, MyConstants.TemporaryFiles + "*"))
            {
                // Every temporary name built by this class starts with MyConstants.TemporaryFiles,
                // so this removes manifests, packages and extracted folders left by an earlier run
                // that stopped before its own cleanup.
                File.Delete(filename);
            }
            foreach (string dirname in Directory.GetDirectories(rootFolder, MyConstants.TemporaryFiles + "*"))
            {
                FileHelper.DeleteFolder(dirname);
            }
        }

        public UpdateInfo UpdateInfo
        {
            get { return _updateInfo; }
        }

        //取得新版本，并核对
        public bool CheckUpdate()
        {
            // Stays false when the manifest download fails, so a network problem means no update
            // rather than an error.
            bool needUpdate = false;

            try
            {
                _updateForm.ShowMessage("正在检查系统版本 ... ");

                Uri uri = new Uri(_updateUri + MyConstants.ManifestFile);
                // The tick count makes the name unique per call, and the TemporaryFiles prefix
                // lets Init remove it if this run stops early.
                string tempFileName = MyConstants.TemporaryFiles +
                    DateTime.Now.Ticks + MyConstants.SplitChar +
                    MyConstants.ManifestFile;
                string localFile = Path.Combine(_rootFolder, tempFileName);
               
                ///得到文件数据
                DownLoadManifestFile(uri, localFile);

                // DownLoadManifestFile logs and swallows its own errors, so a failed download
                // shows up here only as a missing file.
                if (File.Exists(localFile))
                {
                    _updateInfo = XmlSerializerUtil.XmlDeserialize<UpdateInfo>(File.ReadAllText(localFile));
                    // Kept on the manifest object so later steps can build package addresses from
                    // it.
                    _updateInfo.UpdateUri = _updateUri; //目的获取url路径
                    string appName = Path.Combine(GetExeAppFolder(), _executer);
                    // The executable path is _rootFolder, then the current version folder, then
                    // the executable name.
                    _executerExists = File.Exists(Path.Combine(_rootFolder, appName));

                    //可执行文件不存在,必须升级
                    if (!_executerExists)
                    {
                        // A missing executable forces an update even when the versions match;
                        // IsUpgrade then chooses the full package because _executerExists is
                        // false.
                        needUpdate = true;
                    }
                    else
                    {
                        //版本升级,以服务器的版本为主
                        Version currentVer = ConvertToVersion(_version);
                        Version serverVer = ConvertToVersion(_updateInfo.Version);

                        //核对新版本
                        needUpdate = serverVer > currentVer;
                    }

                    File.Delete(localFile);
                }
            }
            catch (Exception ex)
            {
                // Logged only; needUpdate keeps whatever value it had reached.
                LogHelper.WriteLog(LogType.Error,"系统升级错误" + Environment.NewLine + ex.Message);
            }

            if (needUpdate)
            {
                _updateForm.ShowMessage("服务器上有新版本!");
            }

            return needUpdate;
        }

        private void DownLoadManifestFile(Uri uri, string name)
        {
            try
            {
                // UseDefaultCredentials sends the current Windows user's credentials when the
                // server asks for authentication.
                WebClient myWebClient = new WebClient();
                //核对凭据
                myWebClient.UseDefaultCredentials = true;
                // Synchronous, so CheckUpdate blocks until the manifest is saved or the download
                // fails.
                myWebClient.DownloadFile(uri, name);
            }
            catch (Exception ex)
            {
               LogHelper.WriteLog(LogType.Error, "在指定的URL路径上下载文件:" + MyConstants.ManifestFile + "失败。" + Environment.NewLine + ex.Message);
            }

        }
     
        private Version GetAssemblyVer(string name)
        {
            Version version = new Version(1, 0, 0, 0);
            try
            {
                Assembly assem = Assembly.LoadFile(name);
                AssemblyName assemName = assem.GetName();
                version = assemName.Version;

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogType.Error,"获取本地 Assembly 错误" + Environment.NewLine + ex.Message);
            }
            return version;
        }

        //把类似 12.23.23.23 到Version对象
        private Version ConvertToVersion(string ver)
        {
            return new Version(ver);
        }

        //下载新文件
        public void DownLoadPackage()
        {
            try
            {
                _updateForm.ShowMessage("正在下载新程序 ... ");

                Uri uri;
                // IsUpgrade decides between the incremental Package and the complete PackageAll;
                // Checksum must use the same choice.
                if (!IsUpgrade())
                    uri = new Uri(_updateUri + _updateInfo.Package.Name);
                else
                    uri = new Uri(_updateUri + _updateInfo.PackageAll.Name);
                string tempFileName = MyConstants.TemporaryFiles +
                    DateTime.Now.Ticks + MyConstants.SplitChar +
                    _updateInfo.Package.Name;
                // Kept in the field because Checksum, the unzip step and the final deletion in the
                // completion handler all read it.
                _tempPackage = Path.Combine(_rootFolder, tempFileName);
                WebClient myWebClient = new WebClient();
                myWebClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(myWebClient_DownloadFileCompleted);
                myWebClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(myWebClient_DownloadProgressChanged);

                //这里进度不太准确。解压和移动文件都不在进度条上

                //核对凭据
                myWebClient.UseDefaultCredentials = true;

                // Returns at once, and the rest of the update runs in
                // myWebClient_DownloadFileCompleted; errors during the transfer are not thrown
                // here.
                myWebClient.DownloadFileAsync(uri, _tempPackage);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogType.Error,"下载文件: " + _updateInfo.Package.Name + "时出现以下异常" + Environment.NewLine + ex.Message); 
                // If the download cannot even start, the installed version is launched and the UI
                // exits.
                StartMainApp();
            }
        }

        bool IsUpgrade()
        {
            if (_version == _updateInfo.PreVersion && _executerExists)
                return false;
            else
                return true;
        }

        #region 当下载完成触发

        private void myWebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Nothing is reported until progress passes 1 percent; after that, both the percentage
            // and the byte counts are forwarded.
            if (e.ProgressPercentage > 1)
            {
                _updateForm.ChangeProgress(e.ProgressPercentage);
                _updateForm.ChangeProgress(e.BytesReceived, e.TotalBytesToReceive);
            }
        }

        private void myWebClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // Shown as complete before verification, even though unzipping and moving files still
            // follow.
            _updateForm.ChangeProgress(100);//百分之百完成
            try
            {
                // The MD5 of the downloaded file must match the signature of the package IsUpgrade
                // selected; on a mismatch, the installed version is started instead.
                if (Checksum())
                {
                    _updateForm.ShowMessage("关闭主程序 ... ");
                    //判断客户端是否已启动,关闭之.
                    KillMainApp();

                    _updateForm.ShowMessage("正在升级 ... ");

                    string appFolder = _appFolder + MyConstants.SplitChar + UpdateInfo.Version;
                    string newFolder = Path.Combine(_rootFolder, appFolder);

                    // The extraction folder is the package path without its
                    // SplitChar-plus-extension suffix, so it keeps the TemporaryFiles prefix and
                    // Init can clean it up.
                    string tempFolder = _tempPackage.Replace(MyConstants.SplitChar + MyConstants.PackageExtName, "");
                    FileHelper.UnZipDir(_tempPackage, tempFolder);

                    //UpdateBlock & AutoUpdate
                    CopyUpdateBlock(tempFolder);

                    //升级
                    if (!IsUpgrade())
                    {
                        //当前主程序全路径
                        string currentApp = Path.Combine(_rootFolder, GetExeAppName());
                        // Incremental path: the current version folder is found through _version,
                        // which still holds the old version at this point.
                        FileInfo currentAppFile = new FileInfo(currentApp);

                        //关闭原主程序
                        KillAppExe(currentAppFile.Name);

                        //必须等进程关闭
                        System.Threading.Thread.Sleep(1000);

                        // The current version folder is copied first and the extracted package
                        // second, so the package files are layered on top of the old ones.
                        FileHelper.CopyFolder(currentAppFile.Directory.FullName, newFolder, false);
                        FileHelper.CopyFolder(tempFolder, newFolder, true);
                        FileHelper.DeleteFolder(tempFolder);
                    }
                    else
                    {
                        //全量升级，先删除已存在的新版本目录
                        if (Directory.Exists(newFolder))
                        {
                            // Full path: an existing folder with the same version is removed
                            // because Directory.Move throws when the destination exists.
                            FileHelper.DeleteFolder(newFolder);
                        }
                        Directory.Move(tempFolder, newFolder);
                    }


                    // Deleted only after the new folder is in place.
                    File.Delete(_tempPackage);

                    //保存版本信息
                    _config.NoSection.GetEntry(MyConstants.KeyExecuter).Value = this.UpdateInfo.Executer;
                    // Saved after the files are in place, so a failure earlier leaves the config
                    // pointing at the old version.
                    _config.NoSection.GetEntry(MyConstants.KeyVersion).Value = this.UpdateInfo.Version;
                    _config.Save();

                    //启动应用程序    
                    _updateForm.ShowMessage("启动 ... ");
                    // StartMainApp calls _updateForm.Exit in its finally block before UpdateSelf
                    // below runs.
                    StartMainApp(appFolder);

                    //升级自身
                    if (UpdateInfo.UpdateSelf)
                    {
                        // The replacement updater file is taken from inside the new version
                        // folder.
                        UpdateSelf(Path.Combine(appFolder, MyConstants.UpdateSelfFile));
                    }
                }
                else
                {
                    // Checksum mismatch: keep and launch the installed version.
                    StartMainApp();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogType.Error,"下载文件: " + _updateInfo.Package.Name + "时出现以下异常" + Environment.NewLine + ex.Message); 
                StartMainApp();
            }
        }

        private void KillMainApp()
        {
            // Reads a process id from a file under the user's roaming application-data folder;
            // content that is not a number parses to 0, and nothing is killed.
            string filename = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "ixvatro\\oatos\\.pid");
            if (File.Exists(filename))
            {
                string pid = File.ReadAllText(filename);
                int processId = 0;
                Int32.TryParse(pid, out processId);
                if (processId != 0)
                {
                    KillProcess(processId);
                    // Gives the process time to exit and release its files before they are
                    // replaced.
                    System.Threading.Thread.Sleep(1000);
                }
            }            
        }

        /// <summary>
        /// Copies the helper executables, their config files and the runtime folder from the
        /// extracted package into the root folder, replacing existing copies. Each item is optional
        /// and is skipped when the package lacks it.
        /// </summary>
        private void CopyUpdateBlock(string tempFolder)
        {
            string updateBlockExe = Path.Combine(tempFolder, MyConstants.UpdateBlockExe);
            if (File.Exists(updateBlockExe))
            {
                File.Copy(updateBlockExe, Path.Combine(_rootFolder, MyConstants.UpdateBlockExe) , true);
            }

            string updateBlockExeConfig = Path.Combine(tempFolder, MyConstants.UpdateBlockExeConfig);
            if (File.Exists(updateBlockExeConfig))
            {
                File.Copy(updateBlockExeConfig, Path.Combine(_rootFolder, MyConstants.UpdateBlockExeConfig), true);
            }

            string autoupdateExe = Path.Combine(tempFolder, MyConstants.AutoUpdateExe);
            if (File.Exists(autoupdateExe))
            {
                File.Copy(autoupdateExe, Path.Combine(_rootFolder, MyConstants.AutoUpdateExe), true);
            }

            string autoupdateExeConfig = Path.Combine(tempFolder, MyConstants.AutoUpdateExeConfig);
            if (File.Exists(autoupdateExeConfig))
            {
                File.Copy(autoupdateExeConfig, Path.Combine(_rootFolder, MyConstants.AutoUpdateExeConfig), true);
            }
            string jre = Path.Combine(tempFolder, MyConstants.JreFolder);
            if (Directory.Exists(jre))
            {
                string appjre = Path.Combine(_rootFolder, MyConstants.JreFolder);
                if (Directory.Exists(appjre))
                {
                    // The old runtime folder is deleted first so that files absent from the new
                    // runtime do not linger.
                    FileHelper.DeleteFolder(appjre);
                }
                FileHelper.CopyFolder(jre, appjre, true);
            }
        }

        //核对服务器端的签名
        private bool Checksum()
        {
            // Hashes the whole downloaded file; the result is compared as a string with the
            // manifest signature.
            string signature = FileHelper.GetMD5(_tempPackage);

            if (IsUpgrade())
                return signature == (this._updateInfo.PackageAll.Signature);
            else
                return signature == (this._updateInfo.Package.Signature);
        }

        private void KillAppExe(string processName)
        {
            // GetProcessesByName expects the name without an extension, so "client.exe" becomes
            // "client". Every matching process is killed, and each failure is logged separately.
            string name = processName.Replace(".exe", "").Trim();
            Process[] processes = Process.GetProcessesByName(name);
            //关掉原主程序，前提此App不在其所在目录下执行，否则升级结束后，升级快找不到此文件主程序
            foreach (Process process in processes)
            {
                try
                {
                    process.Kill();

                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(LogType.Error,"关闭应用程序进程:" + name + "失败, 请手动关闭当前应用程序." + Environment.NewLine + ex.Message);
                }
            }
        }

        private void KillProcess(int processId)
        {
            try
            {
                // GetProcessById throws when no process has that id, and that is logged; the name
                // check keeps a pid reused by another program from being killed.
                Process process = Process.GetProcessById(processId);
                //避免误伤其他程序
                if (process != null && process.ProcessName.Contains("oatos_client"))
                {
                    process.Kill();
               }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogType.Error, "关闭应用程序进程: pid=" + processId + "失败, 请手动关闭当前应用程序." + Environment.NewLine + ex.Message);
            }
        }

        #endregion

        //启动主程序
        public void StartMainApp()
        {
            // Launches the version folder named by the currently loaded _version.
            StartMainApp(GetExeAppFolder());
        }

        public void StartMainApp(string newVerFolder)
        {
            try
            {
                try
                {
             
                    // Runs the runtime executable under the root with -jar and the client jar
                    // inside newVerFolder; the jar path is quoted because it may contain spaces.
                    string jreBin = Path.Combine(_rootFolder, "jre\\bin\\oatos_client.exe");
                    string jreJar = Path.Combine(_rootFolder, Path.Combine(newVerFolder, MyConstants.OatosClientJar));
                    if (File.Exists(jreBin) && File.Exists(jreJar))
                    {
                        Process p = new Process();
                        p.StartInfo.CreateNoWindow = true;
                        p.StartInfo.UseShellExecute = true;
                        p.StartInfo.FileName = jreBin;
                        p.StartInfo.Arguments = " -jar \"" + jreJar + "\"";
                        p.Start();
                    }
                    else
                    {
                        MessageBoxHelper.ShowError("配置错误，系统找不到启动程序", "错误消息", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                  
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowError("配置错误，系统找不到启动程序！"+  Environment.NewLine + ex.Message, "错误消息", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            finally
            {
                // Exit runs whether the launch succeeded, threw or only showed an error box.
                _updateForm.Exit();
            }

        }

        //版本目录
        private string GetExeAppFolder()
        {
            // Relative to _rootFolder; the field _version is not changed after an update, so this
            // keeps naming the old folder within one run.
            return _appFolder + MyConstants.SplitChar + _version;
        }

        private string GetExeAppName()
        {
            return Path.Combine(GetExeAppFolder(), _executer);
        }

        //下载背景图片
        public void DownloadBackgroudImage()
        {
            try
            {
                WebClient myWebClient = new WebClient();
                //核对凭据
                myWebClient.UseDefaultCredentials = true;
                Uri uri = new Uri(this._backgroudImageUri);
                // This name also starts with TemporaryFiles, so Init's cleanup deletes it on the
                // next start.
                string tempFile = MyConstants.TemporaryFiles + MyConstants.SplitChar + MyConstants.BackgroudImageFile;

                myWebClient.DownloadFile(uri, Path.Combine(_rootFolder, tempFile));
             
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogType.Error,"更新资源文件失败:" + MyConstants.BackgroudImageFile + Environment.NewLine + ex.Message);
            }
        }

        //升级自身
        public void UpdateSelf(string newVersionFileName)
        {
            //必须先关闭UpdateBlock
            KillAppExe(MyConstants.UpdateBlockExe);
            //必须等进程关闭
            System.Threading.Thread.Sleep(2000);

            // The running UpdateBlock was killed, with a two-second wait, before this point, so
            // the copy placed in the root by CopyUpdateBlock is what starts.
            Process update = new Process();
            try
            {
                update.StartInfo.UseShellExecute = false;
                update.StartInfo.FileName = Path.Combine(_rootFolder, MyConstants.UpdateBlockExe);

                // Arguments: the quoted new updater file, the quoted file it replaces in the root,
                // and the launcher process name.
                update.StartInfo.Arguments = "\"" + Path.Combine(_rootFolder, newVersionFileName) +
                                             "\" \"" +
                                              Path.Combine(_rootFolder, MyConstants.UpdateSelfFile) +
                                              "\" " +
                                              MyConstants.LauncherProcessName;

                update.StartInfo.CreateNoWindow = true;
                update.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // Started hidden and without shell execution; a start failure is only logged.
                update.Start();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogType.Error, "升级自身程序异常," + Environment.NewLine + ex.Message);
            }
        }
    }
}
