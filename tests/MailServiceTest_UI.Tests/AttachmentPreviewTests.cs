using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using AxDSOFramer;
using MailExaminer.UserControls;
using Microsoft.Win32;
using SelriVel.DSO;
using SelriVel.LocalLibrary;
using SelriVel.UI.MailPreview.Forms;
using Xunit;

namespace MailServiceTest_UI.Tests
{
    public class AttachmentPreviewTests
    {
        const string WordAppPath = @"Software\Microsoft\Windows\CurrentVersion\App Paths\winword.exe";

        // Opens the dialog as the mail control does: the attachment's bytes copied into the preview folder.
        static AttachmentPreview Open(string name, byte[] bytes, MailControl.PreviewAttachmentInControl mode)
        {
            // The preview folder may not exist yet, and WriteAllBytes would fail without it.
            Directory.CreateDirectory(MailControl.m_strPreViewFolderPath);
            string path = Path.Combine(MailControl.m_strPreViewFolderPath, name);
            // Null bytes leave no file on disk, which stands for an attachment whose content could
            // not be read.
            if (bytes != null)
                File.WriteAllBytes(path, bytes);
            AttachmentPreview preview = new AttachmentPreview(name, path, mode, bytes);
            // Called before Show, as the mail control does; the copy-flag test shows that
            // showProcess clears obj_isCopyDone and loading sets it.
            preview.showProcess();
            preview.Show();
            return preview;
        }

        static byte[] Text(string text) => Encoding.ASCII.GetBytes(text);

        /// <summary>
        /// Every preview control the tests inspect sits on the dialog's first control, a panel.
        /// </summary>
        static Panel Back(AttachmentPreview preview) => (Panel)preview.Controls[0];

        static void AssertNoPreviewPicture(AttachmentPreview preview)
        {
            Panel back = Back(preview);
            Assert.Empty(back.Controls);
            Assert.NotNull(back.BackgroundImage);
            Assert.Equal(Color.White, back.BackColor);
            Assert.Equal(ImageLayout.Stretch, back.BackgroundImageLayout);
        }

        [Fact]
        public void Open_TitlesTheDialogAndBuildsItsControls()
        {
            using (AttachmentPreview preview = Open("hello.txt", Text("hello"), MailControl.PreviewAttachmentInControl.BrowserControl))
            {
                Assert.Equal("Attachment Preview(hello.txt)", preview.Text);
                Assert.Same(preview.webBrowser_AttachmentPreview, Back(preview).Controls[0]);
                Assert.IsType<AxFramerControl>(Back(preview).Controls[1]);
            }
        }

        [Fact]
        public void NoContent_ShowsTheNoPreviewPicture()
        {
            using (AttachmentPreview preview = Open("unreadable.txt", null, MailControl.PreviewAttachmentInControl.None))
            {
                AssertNoPreviewPicture(preview);
                Assert.True(File.Exists(MessageClass.str_Image_NoPreviewAvailableFilePath));
            }
        }

        [Fact]
        public void UnsupportedType_ShowsTheNoPreviewPicture()
        {
            using (AttachmentPreview preview = Open("x.zzz", Text("data"), MailControl.PreviewAttachmentInControl.None))
            {
                AssertNoPreviewPicture(preview);
            }
        }

        [Theory]
        [InlineData(@"C:\Program Files\Microsoft Office\Office16\", "report.docx", true)]
        [InlineData(@"C:\Program Files\Microsoft Office\Office\", "report.docx", false)]
        [InlineData(@"C:\Program Files\Microsoft Office\Office\", "report.doc", true)]
        [InlineData(null, "report.docx", false)]
        public void OfficeFileInActivexMode_OpensInTheFramerOnlyWithAFittingOffice(string wordPath, string name, bool opened)
        {
            try
            {
                if (wordPath != null)
                    Registry.CurrentUser.CreateSubKey(WordAppPath).SetValue("Path", wordPath);
                using (AttachmentPreview preview = Open(name, Text("document"), MailControl.PreviewAttachmentInControl.ActivexControl))
                {
                    AxFramerControl framer = Back(preview).Controls.OfType<AxFramerControl>().Single();
                    // The stub's Open puts the path into Text, so a matching Text shows Open was
                    // called with the copied file.
                    Assert.Equal(opened, framer.Text == Path.Combine(MailControl.m_strPreViewFolderPath, name));
                    Assert.Equal(opened, framer.Visible);
                    Assert.Equal(!opened, preview.webBrowser_AttachmentPreview.Visible);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so a registered Word path never leaks into
                // other tests; false lets the null case pass with no key.
                Registry.CurrentUser.DeleteSubKeyTree(WordAppPath, false);
            }
        }

        [Fact]
        public void OtherFile_FillsThePanelWithTheBrowser()
        {
            using (AttachmentPreview preview = Open("hello.txt", Text("hello"), MailControl.PreviewAttachmentInControl.ActivexControl))
            {
                Assert.Empty(Back(preview).Controls.OfType<AxFramerControl>());
                Assert.True(preview.webBrowser_AttachmentPreview.Visible);
                Assert.Equal(DockStyle.Fill, preview.webBrowser_AttachmentPreview.Dock);
                Assert.True(preview.webBrowser_AttachmentPreview.ScriptErrorsSuppressed);
            }
        }

        [Fact]
        public void Pdf_ShowsItsPagesOneUnderTheOther()
        {
            // Two pages, each with MediaBox 200 by 100, so each rendered page image is expected to
            // be 200 by 100.
            string pdf = "%PDF-1.4\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n2 0 obj<</Type/Pages/Kids[3 0 R 4 0 R]/Count 2>>endobj\n"
                       + "3 0 obj<</Type/Page/Parent 2 0 R/MediaBox[0 0 200 100]>>endobj\n4 0 obj<</Type/Page/Parent 2 0 R/MediaBox[0 0 200 100]>>endobj\n"
                       + "trailer<</Root 1 0 R>>\n%%EOF\n";
            using (AttachmentPreview preview = Open("two.pdf", Text(pdf), MailControl.PreviewAttachmentInControl.ActivexControl))
            {
                PictureBox[] pages = Back(preview).Controls.OfType<SysPDFPreview>().Single().Controls.OfType<PictureBox>().ToArray();
                Assert.Equal(2, pages.Length);
                Assert.Equal(new Size(200, 100), pages[0].Image.Size);
                Assert.True(pages[1].Top >= pages[0].Bottom);
            }
        }

        [Fact]
        public void PdfThatIsNoPdf_IsLoggedAndShowsNothing()
        {
            // The log is cleared first so the assertion below can only match lines written by this
            // test.
            File.Delete(MessageClass.m_objLogFile.m_strLogFilePath);
            using (AttachmentPreview preview = Open("broken.pdf", Text("no pdf"), MailControl.PreviewAttachmentInControl.ActivexControl))
            {
                Assert.Empty(Back(preview).Controls.OfType<SysPDFPreview>().Single().Controls);
            }
            Assert.Contains(File.ReadAllLines(MessageClass.m_objLogFile.m_strLogFilePath), line => line.Contains("SysPDFPreview\tFileByteArray"));
        }

        [Fact]
        public void Close_DeletesTheCopyAndClearsTheBytes()
        {
            AttachmentPreview preview = Open("closing.txt", Text("bye"), MailControl.PreviewAttachmentInControl.None);
            preview.Close();
            Assert.False(File.Exists(Path.Combine(MailControl.m_strPreViewFolderPath, "closing.txt")));
            Assert.Null(preview.m_objAttachmentByteArray);
        }

        [Fact]
        public void CaughtError_IsWrittenToTheLog()
        {
            File.Delete(MessageClass.m_objLogFile.m_strLogFilePath);
            // The path has no extension though the name ends in .txt, so the Office type check
            // throws, and the test expects that error to be caught and logged.
            string path = Path.Combine(MailControl.m_strPreViewFolderPath, "noextension");
            // Built without the helper: showProcess is not called and no file is written.
            using (AttachmentPreview preview = new AttachmentPreview("notes.txt", path, MailControl.PreviewAttachmentInControl.ActivexControl, Text("notes")))
            {
                preview.Show();
            }
            Assert.Contains(File.ReadAllLines(MessageClass.m_objLogFile.m_strLogFilePath),
                            line => line.Contains("AttachmentPreview\tIsFileOfTypeMSOffice\tInvalid File. File does not have any extension"));
        }

        [Fact]
        public void CopyFlag_IsClearedByShowProcessAndSetWhenLoaded()
        {
            using (AttachmentPreview preview = new AttachmentPreview("x.zzz", "x.zzz", MailControl.PreviewAttachmentInControl.None, null))
            {
                preview.showProcess();
                Assert.False(MessageClass.obj_isCopyDone);
                preview.Show();
                Assert.True(MessageClass.obj_isCopyDone);
            }
        }

        [Fact]
        public void RemoveInvalidCharsFromFileName_ReplacesThemAndCutsTo250()
        {
            // Worked example: "a/b" plus 300 'c' is 303 characters; '/' becomes '_' and the result
            // is cut to 250, leaving "a_b" and 247 'c'.
            string cleaned = new AttachmentPreview("a", "a", MailControl.PreviewAttachmentInControl.None, null).RemoveInvalidCharsFromFileName("a/b" + new string('c', 300));
            Assert.Equal("a_b" + new string('c', 247), cleaned);
        }
    }
}
