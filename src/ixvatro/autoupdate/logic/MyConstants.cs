using System;

namespace ixvatro.autoupdate.logic
{
    /// <summary>
    /// Shared file names, folder names and settings keys used by the updater and the packager.
    /// </summary>
    public static class MyConstants
    {
        /// <summary>
        /// 升级时用到的临时目录名称
        /// </summary>
        public static readonly string TemporaryFiles = "Temp";
        /// <summary>
        /// 作为路径的分割符号
        /// </summary>
        public static readonly string SplitChar = ".";
        /// <summary>
        /// 版本信息的文件名称 
        /// </summary>
        public static readonly string ManifestFile = "AutoUpdateInfo.xml";

        /// <summary>
        /// 阻塞进程升级程序名称
        /// </summary>
        public static readonly string UpdateBlockExe = "update.exe";
        /// <summary>
        /// 阻塞进程升级程序配置文件名称
        /// </summary>
        public static readonly string UpdateBlockExeConfig = UpdateBlockExe + ".config";
        /// <summary>
        /// 提供升级模块dll的名称
        /// </summary>
        public static readonly string UpdateSelfFile = "updatelogic.dll";
        /// <summary>
        /// 启动进程的名称
        /// </summary>
        public static readonly string LauncherProcessName = "oatos.exe";//指向本进程oatos.exe
        /// <summary>
        /// 非阻塞进程升级程序名称
        /// </summary>
        public static readonly string AutoUpdateExe = "autoupdate.exe";
        /// <summary>
        /// 非阻塞进程升级程序配置文件名称
        /// </summary>
        public static readonly string AutoUpdateExeConfig = AutoUpdateExe + ".config";
        /// <summary>
        /// oatos启动器
        /// </summary>
        public static readonly string OatosStartExe = "oatos_start.exe";             //oatos启动器名称
        /// <summary>
        /// oatos-client.jar 文件
        /// </summary>
        public static readonly string OatosClientJar = "oatos-client.jar";    
        /// <summary>
        /// jre目录
        /// </summary>
        public static readonly string JreFolder = "jre";
        ///<summary>
        /// 客户端启动界面背景图片
        /// </summary>
        public static readonly string BackgroudImageFile = "client_start.png";
        /// <summary>
        /// 默认的背景图片
        /// </summary>
        public static readonly string DefaultBackgroudImage = "default_client_start.png";

        /// <summary>
        /// 升级包后缀名称
        /// </summary>
        public static readonly string PackageExtName = "zip";
        /// <summary>
        /// 升级包加密传输的密钥
        /// </summary>
        public static readonly string Key = "PACKAGE_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// 要升级的文件所在的路径
        /// </summary>
        public static readonly string KeyInputPath = "InputPath";
        /// <summary>
        /// 升级服务器url
        /// </summary>
        public static readonly string KeyUpdateUri = "UpdateUri";
        /// <summary>
        /// 版本号
        /// </summary>
        public static readonly string KeyVersion = "Version";
        /// <summary>
        /// 上个升级包的版本号
        /// </summary>
        public static readonly string KeyPreVersion = "PreVersion";
        /// <summary>
        /// 应用程序的目录
        /// </summary>
        public static readonly string KeyAppFolder = "AppFolder";
        /// <summary>
        /// 执行的应用程序
        /// </summary>
        public static readonly string KeyExecuter = "Executer";
        public static readonly string KeyPackageName = "PackageName";//生成的升级包的文件名称
        public static readonly string KeyOutputPath = "OutputPath";//升级包的存放位置

        /// <summary>
        /// 版本是否可用
        /// </summary>
        public static readonly string KeyComplete = "Complete";

        /// <summary>
        /// 是否强制升级
        /// </summary>
        public static readonly string KeyForce = "Force";

        public static readonly string KeyBackgroudImageUri = "BackgroudImageUri";

        public static readonly string KeyUpdateBlockApp = "UpdateBlockApp";

        public static readonly string KeyUpdateSelf = "UpdateSelf";
    }
}
