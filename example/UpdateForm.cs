/*
 * Shows update messages and progress in a window that AutoUpdateHelper reports to, and echoes each
 * of them to the console. Once the form is shown it initialises the helper, fetches the background
 * image and checks for an update. It then either downloads the package or starts the current main
 * app, and Exit closes the form, which ends Application.Run.
 */
using System;
using System.Windows.Forms;
using ixvatro.autoupdate.logic;

namespace autoupdate
{
    /// <summary>
    /// 升级界面：显示消息和下载进度，同时写到控制台
    /// </summary>
    public class UpdateForm : Form, IAutoUpdateUI
    {
        private Label _message = new Label();
        private ProgressBar _progress = new ProgressBar();
        private AutoUpdateHelper _helper = new AutoUpdateHelper();

        public UpdateForm(string rootFolder, string configFile)
        {
            Text = "autoupdate";
            _message.Dock = DockStyle.Top;
            _progress.Dock = DockStyle.Bottom;
            Controls.Add(_message);
            Controls.Add(_progress);
            // Starting from Shown puts the window on screen before the helper begins reporting to
            // it.
            Shown += delegate
            {
                _helper.Init(this, rootFolder, configFile);
                _helper.DownloadBackgroudImage();
                if (_helper.CheckUpdate())
                {
                    //下载完成后在本窗体的线程上安装、启动
                    _helper.DownLoadPackage();
                }
                else
                {
                    _helper.StartMainApp();
                }
            };
        }

        public void ChangeProgress(int progressPercentage)
        {
            // The bar keeps its default 0 to 100 range, so the setter throws for a value outside
            // it.
            _progress.Value = progressPercentage;
            Console.WriteLine(progressPercentage + "%");
        }

        public void ChangeProgress(long getBytes, long totalBytes)
        {
            ShowMessage(FileHelper.ConvertFileSize(getBytes) + " / " + FileHelper.ConvertFileSize(totalBytes));
        }

        public void Exit()
        {
            Close();
        }

        public void ShowMessage(string messge)
        {
            _message.Text = messge;
            Console.WriteLine(messge);
        }
    }
}
