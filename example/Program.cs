/*
 * Runs either the packaging step or the updater, chosen by the first argument. Pack zips an input
 * folder into the server folder, signs the zip with its MD5 and writes the XML manifest beside it;
 * otherwise only the first running instance opens UpdateForm, which drives AutoUpdateHelper.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ixvatro.autoupdate.logic;

namespace autoupdate
{
    /// <summary>
    /// 示例升级程序：autoupdate &lt;rootFolder&gt; &lt;configFile&gt; 检查并安装升级，
    /// autoupdate pack &lt;inputFolder&gt; &lt;serverFolder&gt; &lt;version&gt; &lt;preVersion&gt; &lt;executer&gt; [updateself] 生成升级包
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args[0] == "pack")
            {
                Pack(args);
                return;
            }
            //已有实例在运行，通知它显示后退出
            if (SingleInstanceApp.CheckForOtherApp("ixvatro.autoupdate"))
            {
                return;
            }
            // The root is made absolute against the current directory; the config file name is
            // passed on unchanged.
            Application.Run(new UpdateForm(Path.GetFullPath(args[0]), args[1]));
        }

        //打包程序：压缩升级包，并写出版本信息文件
        static void Pack(string[] args)
        {
            string zipName = args[3] + MyConstants.SplitChar + MyConstants.PackageExtName;
            string zipFile = Path.Combine(args[2], zipName);
            FileHelper.ZipDir(args[1], zipFile);

            Package package = new Package();
            package.Name = zipName;
            package.Signature = FileHelper.GetMD5(zipFile);

            UpdateInfo info = new UpdateInfo();
            info.Version = args[3];
            info.PreVersion = args[4];
            info.Executer = args[5];
            // Self-update is on only when a seventh argument is exactly "updateself".
            info.UpdateSelf = args.Length > 6 && args[6] == "updateself";
            info.Package = package;
            // One package serves as both the incremental and the full package.
            info.PackageAll = package;
            File.WriteAllText(Path.Combine(args[2], MyConstants.ManifestFile), XmlSerializerUtil.XmlSerialize(info));
            Console.WriteLine(zipFile + " " + package.Signature);
        }
    }
}
