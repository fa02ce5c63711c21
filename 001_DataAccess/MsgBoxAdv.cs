/*
 * Shows modal WinForms message boxes with fixed captions and icons. MsgBoxAdv holds the error and
 * information boxes. XMsgBox forwards Info and Error to MsgBoxAdv and adds its own warning box and
 * a Yes/No question.
 */
using System;
using System.Windows.Forms;

namespace DataAccess
{
    /// <summary>
    /// Hộp thông báo WinForms của thư viện
    /// </summary>
    public class MsgBoxAdv
    {
        public static void Error(string pMessage)
        {
            MessageBox.Show(pMessage, "Lỗi", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void Error(string pMessage, Exception ex)
        {
            // The exception message goes on its own line under the caller's text; a null ex throws
            // a NullReferenceException here.
            Error(pMessage + Environment.NewLine + ex.Message);
        }

        public static void Information(string pMessage)
        {
            MessageBox.Show(pMessage, "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    /// <summary>
    /// Cùng các hộp thông báo trên, dưới tên XMsgBox
    /// </summary>
    public class XMsgBox
    {
        public static void Info(string pMessage)
        {
            MsgBoxAdv.Information(pMessage);
        }

        public static void Error(string pMessage, Exception ex)
        {
            MsgBoxAdv.Error(pMessage, ex);
        }

        public static void Warn(string pMessage)
        {
            MessageBox.Show(pMessage, "Cảnh báo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static bool Ques(string pMessage)
        {
            // Any answer other than Yes gives false.
            return MessageBox.Show(pMessage, "Hỏi", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}
