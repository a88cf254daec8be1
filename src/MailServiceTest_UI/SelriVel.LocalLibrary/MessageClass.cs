using System;
using System.IO;
using System.Reflection;

namespace SelriVel.LocalLibrary
{
    /// <summary>
    /// The state and resources that the mail preview shares.
    /// </summary>
    public static class MessageClass
    {
        /// <summary>
        /// All classes share this one log file in the user's temp folder.
        /// </summary>
        public static LogFile m_objLogFile = new LogFile(Path.Combine(Path.GetTempPath(), "MailPreviewError.log"));
        /// <summary>
        /// This is false from showProcess until the end of the form's load.
        /// </summary>
        public static bool obj_isCopyDone;
        // Built as AttachmentPreview.CreateNOpreviewAvailable builds the path it writes.
        public static string str_Image_NoPreviewAvailableFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\NoPreviewAvailable.gif";

        /// <summary>
        /// Each get reads the embedded resource again and returns a new array. The resource name
        /// must match exactly; otherwise the stream is null and the get throws.
        /// </summary>
        public static byte[] NoPreviewAvailableBytes
        {
            get
            {
                using (Stream objStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("NoPreviewAvailable.gif"))
                using (MemoryStream objMemoryStream = new MemoryStream())
                {
                    objStream.CopyTo(objMemoryStream);
                    return objMemoryStream.ToArray();
                }
            }
        }
    }

    /// <summary>
    /// Appends the errors that are caught to a log file.
    /// </summary>
    public class LogFile
    {
        internal readonly string m_strLogFilePath;

        public LogFile(string p_strLogFilePath)
        {
            m_strLogFilePath = p_strLogFilePath;
        }

        public void LogError(string className, string methodName, Exception ex)
        {
            // Each error becomes one tab-separated line: time, class, method, message. The file is
            // created if it is absent. Only the message is kept.
            File.AppendAllText(m_strLogFilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + className + "\t" + methodName + "\t" + ex.Message + Environment.NewLine);
        }
    }
}
