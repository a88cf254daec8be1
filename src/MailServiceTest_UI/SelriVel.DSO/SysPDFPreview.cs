using System.Windows.Forms;

namespace SelriVel.DSO
{
    /// <summary>
    /// Shows a PDF attachment's pages.
    /// </summary>
    public class SysPDFPreview : UserControl
    {
        public string FullPath { get; set; }
        public string PreviewFolderPath { get; set; }
        public byte[] FileByteArray { get; set; }
    }
}
