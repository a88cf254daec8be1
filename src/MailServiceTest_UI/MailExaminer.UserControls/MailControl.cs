using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace MailExaminer.UserControls
{
    /// <summary>
    /// The mail control that opens the attachment preview.
    /// </summary>
    public class MailControl : UserControl
    {
        // Where an attachment is opened in the preview. ActivexControl: Office files in the DSO framer control,
        // a PDF in its own control, any other file in the browser. None: the dialog is left as it is built.
        public enum PreviewAttachmentInControl
        {
            /// <summary>
            /// None is the enum's default value, so a field that is never set means None. Program
            /// parses these names from its command line, so renaming a member changes the accepted
            /// arguments.
            /// </summary>
            None, BrowserControl, ActivexControl
        }

        // The upper-case extensions, with the dot, that the preview shows.
        public static List<string> m_objSupportedExtention = new List<string> { ".DOCX", ".DOCM", ".DOTX", ".DOTM", ".XLSX", ".XLSM", ".XLTX", ".XLTM", ".XLSB", ".XLAM", ".XLL",
                                                                                ".PPTX", ".PPTM", ".POTX", ".POTM", ".PPAM", ".PPSX", ".PPSM", ".DOC", ".PPT", ".CSV", ".XLS",
                                                                                ".PDF", ".TXT", ".HTM", ".HTML", ".XML", ".JPG", ".JPEG", ".PNG", ".GIF", ".BMP" };

        // The folder that the attachments are copied into for their preview.
        public static string m_strPreViewFolderPath = Path.Combine(Path.GetTempPath(), "MailPreview");
    }
}
