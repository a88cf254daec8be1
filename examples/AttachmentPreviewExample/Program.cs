using System;
using System.IO;
using System.Windows.Forms;
using MailExaminer.UserControls;
using SelriVel.UI.MailPreview.Forms;

namespace AttachmentPreviewExample
{
    /// <summary>
    /// Does the mail control's part: copies a file into the preview folder and opens the attachment preview on the copy.
    /// Usage: AttachmentPreviewExample.exe file [BrowserControl|ActivexControl|None]
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Enum.Parse matches the member names exactly, case included, and throws on any other
            // text. With no second argument the mode is None.
            MailControl.PreviewAttachmentInControl mode = args.Length > 1
                ? (MailControl.PreviewAttachmentInControl)Enum.Parse(typeof(MailControl.PreviewAttachmentInControl), args[1])
                : MailControl.PreviewAttachmentInControl.None;
            string name = Path.GetFileName(args[0]);
            string copyPath = Path.Combine(MailControl.m_strPreViewFolderPath, name);
            // The bytes stay null if reading or copying fails. The preview then shows only the
            // no-preview image.
            byte[] bytes = null;
            try
            {
                bytes = File.ReadAllBytes(args[0]);
                Directory.CreateDirectory(MailControl.m_strPreViewFolderPath);
                File.WriteAllBytes(copyPath, bytes);
            }
            catch (Exception)
            {
                // The attachment's content can't be read: the preview shows that it has none.
            }
            AttachmentPreview preview = new AttachmentPreview(name, copyPath, mode, bytes);
            // This must come before ShowDialog. It clears obj_isCopyDone, and the form's load sets
            // it back to true.
            preview.showProcess();
            preview.ShowDialog();
        }
    }
}
