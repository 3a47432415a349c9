/*
 * Static wrappers over MessageBox.Show that fill in default buttons, icon and a Chinese title for
 * questions, errors, information and warnings.
 */
namespace ixvatro.autoupdate.logic
{
    using System.Windows.Forms;

    public class MessageBoxHelper
    {
        /// <summary>
        /// Returns the button the user clicked. With the default YesNo buttons, callers check for
        /// DialogResult.Yes or No; the first button is preselected.
        /// </summary>
        public static DialogResult GetUserResponse(string message, string title, MessageBoxButtons buttons = MessageBoxButtons.YesNo, MessageBoxIcon icon = MessageBoxIcon.Question, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return MessageBox.Show(message, title, buttons, icon, defaultButton);
        }

        /// <summary>
        /// Hand is the WinForms error icon. The dialog's result is discarded, since only OK is
        /// offered by default.
        /// </summary>
        public static void ShowError(string message, string title = "错误消息", MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.Hand)
        {
            MessageBox.Show(message, title, buttons, icon);
        }

        /// <summary>
        /// Asterisk is the information icon. Callers may pass other buttons, but which one was
        /// clicked is discarded.
        /// </summary>
        public static void ShowMessage(string message, string title = "提示信息", MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.Asterisk)
        {
            MessageBox.Show(message, title, buttons, icon);
        }

        /// <summary>
        /// Exclamation is the warning icon. Like the other show methods, this is a modal dialog
        /// that blocks until closed.
        /// </summary>
        public static void ShowWarning(string message, string title = "警告信息", MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.Exclamation)
        {
            MessageBox.Show(message, title, buttons, icon);
        }
    }
}
