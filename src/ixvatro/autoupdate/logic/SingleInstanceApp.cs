/*
 * Keeps one running instance per name through a named Windows event. The first caller creates the
 * auto-reset event and starts a background worker that waits on it in one-second steps, checking
 * for cancellation between waits. A later caller opens the same event, signals it and gets true
 * back. The first instance's worker then wakes and restores the first open form on that form's UI
 * thread. The static fields are shared by all these steps, and the worker is cancelled and the
 * event closed by a finalizer.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;


namespace ixvatro.autoupdate.logic
{
    public static class SingleInstanceApp
    {
        /// <summary>
        /// 用来进程间通信 别名
        /// </summary>
        static string SingleAppComEventName;

        /// <summary>
        /// 后台线程
        /// </summary>
        static BackgroundWorker singleAppComThread;

        /// <summary>
        /// 线程通信句柄
        /// </summary>
        static EventWaitHandle threadComEvent;

        /// <summary>
        /// 进行清扫工作
        /// </summary>
        static CleanupCode cleanupCode;

        /// <summary>
        /// Called after the form is restored so its window also becomes the foreground window.
        /// </summary>
        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Runs only from the CleanupCode finalizer; the worker sees the cancellation at its next
        /// check, within about a second.
        /// </summary>
        private static void Cleanup()
        {
            //立即终止正在运行的后台操作
            if (singleAppComThread != null)
                singleAppComThread.CancelAsync();
            //关闭进程事件
            if (threadComEvent != null)
                threadComEvent.Close();
        }

        /// <summary>
        /// 检查其他程序是否在运行
        /// </summary>
        /// <param name="uniqueName">程序集名称</param>
        /// <returns>如果先前运行就返回true</returns>
        public static bool CheckForOtherApp(string uniqueName)
        {
            // Every instance must pass the same name, because the named event is the only link
            // between processes.
            SingleAppComEventName = uniqueName;//获取程序集名称
            try
            {
                //尝试打开一个命名的等待句柄来检查现存的实例
                threadComEvent = EventWaitHandle.OpenExisting(SingleAppComEventName);
                //通知其他实例切换过来
                threadComEvent.Set();
                //关闭此实例
                threadComEvent.Close();
                // True means an instance was already running and has been told to show itself.
                return true;
            }
            catch
            {
                //线程通信句柄为空，即不存在其他程序的运行记录
            }
            //此处开始后的代码是第一次打开，即先前从未运行进程。
            //创建单实例通信句柄
            threadComEvent = new EventWaitHandle(false, EventResetMode.AutoReset, SingleAppComEventName);
            //创建实例通信玩完后，清扫工作
            cleanupCode = new CleanupCode();
            //初始化进程线程
            CreateInterAppComThread();
            return false;
        }

        /// <summary>
        /// 创建进程线程
        /// </summary>
        private static void CreateInterAppComThread()
        {
            //构建后台进程线程
            singleAppComThread = new BackgroundWorker();
            //线程是否支持进度报告 不需要
            singleAppComThread.WorkerReportsProgress = false;
            //是否支持异步取消 需要
            singleAppComThread.WorkerSupportsCancellation = true;
            //添加在后台线程执行的事件
            singleAppComThread.DoWork += new DoWorkEventHandler(singleAppComThread_DoWork);
            //进程线程执行异步操作
            singleAppComThread.RunWorkerAsync();
        }


        /// <summary>
        /// 执行 RunWorkerAsync 时在后台线程上开始执行的事件，
        /// 通过此事件可以激活已先前运行并折叠的进程。
        /// 进程通过进程线程通信句柄通信实现
        /// </summary>
        static void singleAppComThread_DoWork(object sender, DoWorkEventArgs e)
        {
            //发送工作的后台线程进程
            BackgroundWorker bw = sender as BackgroundWorker;
            //将将要激活的线程通信句柄置为数组中
            WaitHandle[] waitHandles = new WaitHandle[] { threadComEvent };
            //异步遍历
            while (!bw.CancellationPending)
            {
                //如果等待到其他实例的通知，则进入条件执行
                if (WaitHandle.WaitAny(waitHandles, 1000) == 0)
                {
                    //如果应用程序打开的Form大于0 ，则取第一个
                    if (Application.OpenForms.Count > 0)
                    {
                        // OpenForms[0] is the earliest form still open; Invoke runs the restore on
                        // the thread that owns it and blocks the worker until it finishes.
                        Form mainForm = Application.OpenForms[0];
                        //在窗体所在的线程上显示窗体
                        mainForm.Invoke(new SetFormVisableDelegate(ThreadFormVisable), mainForm);
                    }
                }
            }
        }

        /// <summary>
        /// 用来设置窗体显示的委托
        /// </summary>
        /// <param name="frm"></param>
        delegate void SetFormVisableDelegate(Form frm);

        /// <summary>
        /// 设置进程窗体为显示，设置窗体展示方式为Normal
        /// </summary>
        /// <param name="frm"></param>
        private static void ThreadFormVisable(Form frm)
        {
            //判断窗体是否为空
            if (frm != null)
            {
                //设置窗体为显示
                frm.Visible = true;
                //设置窗体的展示方式
                frm.WindowState = FormWindowState.Normal;
                frm.Show();
                // Show alone may leave the window behind others, so it is also brought to the
                // foreground.
                SetForegroundWindow(frm.Handle);
            }
        }

        /// <summary>
        /// 对象被回收时执行清扫工作
        /// </summary>
        private class CleanupCode
        {
            /// <summary>
            /// 析构函数
            /// </summary>
            ~CleanupCode()
            {
                Cleanup();
            }
        }

    }
}
