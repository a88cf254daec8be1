/*
 * Shows one mail attachment in a dialog, choosing at load time between an embedded web browser, an
 * ActiveX document framer and a PDF preview control. The caller supplies a display name, a file
 * path, a preview mode and the attachment bytes. The Load handler checks the name's extension
 * against a shared supported set. In ActiveX mode it reads the path's extension and the registry
 * to decide whether the framer can open an Office file, and otherwise falls back to the browser or
 * a no-preview image. The shared MessageClass.obj_isCopyDone flag is cleared by showProcess and
 * set again when Load ends, and closing the form deletes the file and zeroes the bytes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using SelriVel.DSO;
using SelriVel.LocalLibrary;
using MailExaminer.UserControls;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Collections.Specialized;


namespace SelriVel.UI.MailPreview.Forms
{
    /// <summary>
    /// The AttachmentPreview class
    /// </summary>
    internal class AttachmentPreview : Form
    {
        #region Declarations
        /// <summary>
        /// Installed level of each of the three Office apps, as read from the registry by
        /// GetOfficeComponentPath. Being static, it is shared by all instances and is overwritten
        /// whenever any instance loads an Office file in ActiveX mode.
        /// </summary>
        internal static OfficeComponentVersion OFFICEINSTALLED;
        /// <summary>
        /// Path of the file that the browser, framer or PDF control is pointed at. The Office
        /// checks read its extension, and FormClosing deletes the file at this path.
        /// </summary>
        string m_AttachmentPath;
        /// <summary>
        /// Display name added to the title. Load replaces invalid file-name characters in it and
        /// takes from it the extension used for the supported-extension check.
        /// </summary>
        string m_strAttchmentName;
        /// <summary>
        /// Preview mode chosen by the caller. Load acts on BrowserControl and ActivexControl; any
        /// other value shows nothing beyond the early no-preview cases.
        /// </summary>
        MailControl.PreviewAttachmentInControl m_prevAttachInControl;
        private System.ComponentModel.IContainer components;
        public WebBrowser webBrowser_AttachmentPreview;
        private Panel pnlBack;
        private AxDSOFramer.AxFramerControl axFramerControl1;
        public static System.Collections.Specialized.ListDictionary m_objListDictionaryExtension;
        /// <summary>
        /// Created the first time a PDF is previewed and then reused for the life of the form.
        /// </summary>
        public SysPDFPreview m_objPdfPreviewControl;
        /// <summary>
        /// Raw attachment bytes. Load shows the no-preview image when this is null, the PDF control
        /// is handed this array, and FormClosing zeroes it and drops it.
        /// </summary>
        public byte[] m_objAttachmentByteArray = null;
        #endregion

        #region UserDefinedMethods
        /// <summary>
        /// Only stores the arguments; all choice of control happens in Load. Any failure is logged
        /// instead of thrown, so constructing the form does not fail on these steps.
        /// </summary>
        public AttachmentPreview(string SelectedAttachmentName, string AttachmentPath, MailControl.PreviewAttachmentInControl prevAttachInControl,byte[] p_objAttachmentByteArray)
        {
            try
            {
                try
                {
                    // A failure here is swallowed, so the steps that follow and Load may run with
                    // the designer controls still null.
                    InitializeComponent();
                }
                catch { }

                // The title becomes, for example, "Attachment Preview(report.pdf)", with no space
                // before the parenthesis.
                this.Text = this.Text + '(' + SelectedAttachmentName + ')';
                m_prevAttachInControl = prevAttachInControl;
                m_AttachmentPath = AttachmentPath;
                m_strAttchmentName = SelectedAttachmentName;
                m_objAttachmentByteArray = p_objAttachmentByteArray;

            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.LogError("AttachmentPreview", "AttachmentPreview", ex);
            }
            finally
            {
                // Clearing the parameter drops only the local reference; the field assigned above
                // still holds the same array.
                p_objAttachmentByteArray = null;
            }
        }

        /// <summary>
        /// Replaces every character reported by Path.GetInvalidFileNameChars with an underscore and
        /// keeps at most 250 characters, so "a:b?.txt" becomes "a_b_.txt". A null input makes
        /// Replace throw; that exception is swallowed and null is returned.
        /// </summary>
        public string RemoveInvalidCharsFromFileName(string filename)
        {
            string returnString = filename;
            try
            {
                foreach (var c in System.IO.Path.GetInvalidFileNameChars())
                {
                    returnString = returnString.Replace(c, '_');
                }
                // Truncation keeps the first 250 characters, so a longer name can lose its ending,
                // which changes what Load later takes as the extension.
                if (returnString.Length > 250)
                {
                    returnString = returnString.Substring(0, 250);
                }
            }
            catch (Exception){}
            return returnString;

        }

        /// <summary>
        /// Regsvr the dlls.
        /// </summary>
        /// <param name="filePath">Path of the dll to register.</param>
        internal void Registar_Dlls(string filePath)
        {
            try{
                // The /s switch makes regsvr32 run silently, and the quotes keep a path containing
                // spaces as one argument.
                string arguments = "/s \"" + filePath + "\"";
                Process processObj = new Process();
                processObj.StartInfo.FileName = "regsvr32.exe";
                processObj.StartInfo.Arguments = arguments;
                processObj.StartInfo.UseShellExecute = false;
                processObj.StartInfo.CreateNoWindow = true;
                processObj.StartInfo.RedirectStandardOutput = true;
                processObj.Start();
                // Blocks the calling thread, here the UI thread during Load, until registration
                // finishes. A failure to start or run the process is swallowed, so Load carries on
                // whether or not the control was registered.
                processObj.WaitForExit();
                processObj.Close();
            }catch(Exception){}
        }
        /// <summary>
        /// Attachments the preview_ load.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void AttachmentPreview_Load(object sender, EventArgs e)
        {
            // Declared outside the inner try so the dispatch below can still read it. It stays
            // null if the inner block throws before it is set.
            string strExtention = null;
            try
            {
                try
                {
                    // Makes sure the no-preview image file exists beside the assembly before any
                    // branch below needs it.
                    CreateNOpreviewAvailable();


                    // Without bytes there is nothing to preview. The panel's child controls are
                    // removed and the no-preview image is stretched across it. The return still
                    // runs the finally block, so the copy flag is set.
                    if (m_objAttachmentByteArray == null)
                    {
                        pnlBack.Controls.Clear();
                        pnlBack.BackgroundImage = Image.FromFile(MessageClass.str_Image_NoPreviewAvailableFilePath);
                        pnlBack.BackColor = Color.White;
                        pnlBack.BackgroundImageLayout = ImageLayout.Stretch;
                        pnlBack.Visible = true;
                        return;
                    }

                    // The sanitised name is stored back into the field. The extension is taken
                    // from the last dot: "report.v2.PDF" gives ".PDF", while a name with no dot,
                    // such as "README", is used whole as its own extension.
                    m_strAttchmentName = RemoveInvalidCharsFromFileName(m_strAttchmentName);
                    string extension = m_strAttchmentName;
                    if (extension.Contains("."))
                    {
                        extension = extension.Substring(extension.LastIndexOf('.'));
                    }
                    else
                    {
                        extension = m_strAttchmentName;
                    }
                    strExtention = extension;
                    // The extension is upper-cased before the lookup in the shared supported set.
                    // An extension that is not found gets the same no-preview image as the
                    // missing-bytes case, and Load stops here.
                    if (!MailControl.m_objSupportedExtention.Contains(strExtention.ToUpper()))
                    {
                        pnlBack.Controls.Clear();
                        pnlBack.BackgroundImage = Image.FromFile(MessageClass.str_Image_NoPreviewAvailableFilePath);
                        pnlBack.BackColor = Color.White;
                        pnlBack.BackgroundImageLayout = ImageLayout.Stretch;
                        pnlBack.Visible = true;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // An exception in the checks above is only logged and does not return. Control
                    // falls through to the preview dispatch, and strExtention may still be null.
                    MessageClass.m_objLogFile.LogError("AttachmentPreview", "AttachmentPreview_Load", ex);
                }
                // Browser mode hands the path straight to the browser. The handler is removed
                // before it is added so that a repeated load keeps a single subscription.
                if (m_prevAttachInControl == MailControl.PreviewAttachmentInControl.BrowserControl)
                {
                    webBrowser_AttachmentPreview.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_AttachmentPreview_DocumentCompleted);
                    webBrowser_AttachmentPreview.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_AttachmentPreview_DocumentCompleted);
                    webBrowser_AttachmentPreview.Navigate(m_AttachmentPath);

                }
                else if (m_prevAttachInControl == MailControl.PreviewAttachmentInControl.ActivexControl)
                {                   
                    // ActiveX mode first registers dsoframer.ocx from the folder of the executing
                    // assembly. It then hides the browser and turns off the framer's menus and
                    // title bar while keeping its toolbars.
                    string strDirectoryPath = string.Empty;                   
                    strDirectoryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    strDirectoryPath = strDirectoryPath.Trim();
                    strDirectoryPath = strDirectoryPath + "\\dsoframer.ocx";
                    Registar_Dlls(strDirectoryPath);
                    webBrowser_AttachmentPreview.Visible = false;
                    axFramerControl1.Menubar = false;
                    axFramerControl1.MenuAccelerators = false;
                    axFramerControl1.Toolbars = true;
                    axFramerControl1.Titlebar = false;
                    // Office detection uses the extension of the path, not of the display name
                    // checked above. Both Office lookups use the same 22 extensions.
                    bool isMSOfficeFile = IsFileOfTypeMSOffice(m_AttachmentPath);

                    if (isMSOfficeFile)
                    {
                        bool bWord2007 = false;
                        bool bExcel2007 = false;
                        bool bPpt2007 = false;
                        // Each argument names an app by its 2003-or-below member.
                        // GetOfficeComponentPath returns that app's installed level, or NONE if it
                        // is not found.
                        OFFICEINSTALLED = new OfficeComponentVersion(GetOfficeComponentPath(OfficeComponent.WORD2003ORBELOW),
                                                                     GetOfficeComponentPath(OfficeComponent.EXCEL2003ORBELOW),
                                                                     GetOfficeComponentPath(OfficeComponent.PPT2003ORBELOW));
                        // Null here only after a logged failure; it sends the file to the browser
                        // in the else branch further down.
                        MSOfficeFileDetails objMSOfficeFileDetails = GetMSOfficeFileVersionAndType(m_AttachmentPath);
                        if (objMSOfficeFileDetails != null)
                        {
                            try
                            {
                                // Keeps the framer's hosted UI active when the app loses focus. A
                                // failure to set this is ignored and the file still opens.
                                axFramerControl1.ActivationPolicy = DSOFramer.dsoActivationPolicy.dsoKeepUIActiveOnAppDeactive;
                            }
                            catch (Exception) { }

                            #region Word
                            // The same rules hold for all three apps. If the app is missing
                            // (NONE), the browser opens the file itself. A 2007-format file opens
                            // in the framer only when the installed app is 2007 or above, and
                            // otherwise shows the no-preview image. A 2003-format file opens in
                            // the framer at any installed level. Example: a .docx whose installed
                            // path ends in Office11 shows the no-preview image.
                            if (objMSOfficeFileDetails.FileType == MSOfficeFileType.Word)
                            {
                                if (OFFICEINSTALLED.word != OfficeComponent.NONE)
                                {
                                    switch (OFFICEINSTALLED.word)
                                    {
                                        case OfficeComponent.WORD2007ORABOVE: bWord2007 = true; break;
                                        default: break;
                                    }
                                    if (objMSOfficeFileDetails.OfficeVersion == OfficeComponent.WORD2007ORABOVE)
                                    {
                                        if (bWord2007)
                                        {
                                            axFramerControl1.Open(m_AttachmentPath);
                                            pnlBack.Enabled = false;
                                        }
                                        else
                                        {
                                            axFramerControl1.Visible = false;
                                            webBrowser_AttachmentPreview.Visible = true;
                                            // Points the browser at the no-preview image path
                                            // instead of at the file.
                                            webBrowser_AttachmentPreview.Navigate(MessageClass.str_Image_NoPreviewAvailableFilePath);
                                        }
                                    }
                                    else if (objMSOfficeFileDetails.OfficeVersion == OfficeComponent.WORD2003ORBELOW)
                                    {
                                        // Both branches do the same thing, so the installed level
                                        // makes no difference for the older format.
                                        if (bWord2007)
                                        {
                                            axFramerControl1.Open(m_AttachmentPath);
                                            pnlBack.Enabled = false;
                                        }
                                        else
                                        {
                                            axFramerControl1.Open(m_AttachmentPath);
                                            pnlBack.Enabled = false;
                                        }
                                    }
                                }
                                else
                                {
                                    axFramerControl1.Visible = false;
                                    webBrowser_AttachmentPreview.Visible = true;
                                    webBrowser_AttachmentPreview.Navigate(m_AttachmentPath);
                                }

                            }
                            #endregion
                            #region Excel
                            else if (objMSOfficeFileDetails.FileType == MSOfficeFileType.Excel)
                            {
                                // Excel follows the same rules as Word above; .csv and .xls count
                                // as its 2003-format extensions.
                                if (OFFICEINSTALLED.excel != OfficeComponent.NONE)
                                {
                                    switch (OFFICEINSTALLED.excel)
                                    {
                                        case OfficeComponent.EXCEL2007ORABOVE: bExcel2007 = true; break;
                                        default: break;
                                    }
                                    if (objMSOfficeFileDetails.OfficeVersion == OfficeComponent.EXCEL2007ORABOVE)
                                    {
                                        if (bExcel2007)
                                        {
                                            axFramerControl1.Open(m_AttachmentPath);
                                            pnlBack.Enabled = false;
                                        }
                                        else
                                        {
                                            axFramerControl1.Visible = false;
                                            webBrowser_AttachmentPreview.Visible = true;
                                            webBrowser_AttachmentPreview.Navigate(MessageClass.str_Image_NoPreviewAvailableFilePath);
                                        }
                                    }
                                    else if (objMSOfficeFileDetails.OfficeVersion == OfficeComponent.EXCEL2003ORBELOW)
                                    {
                                        if (bExcel2007)
                                        {
                                            axFramerControl1.Open(m_AttachmentPath);
                                            pnlBack.Enabled = false;
                                        }
                                        else
                                        {
                                            axFramerControl1.Open(m_AttachmentPath);
                                            pnlBack.Enabled = false;
                                        }
                                    }
                                }
                                else
                                {
                                    axFramerControl1.Visible = false;
                                    webBrowser_AttachmentPreview.Visible = true;
                                    webBrowser_AttachmentPreview.Navigate(m_AttachmentPath);
                                }

                            }
                            #endregion
                            #region Powerpoint
                            else if (objMSOfficeFileDetails.FileType == MSOfficeFileType.Powerpoint)
                            {
                                // PowerPoint follows the same rules as Word above; .ppt is its
                                // only 2003-format extension.
                                if (OFFICEINSTALLED.ppt != OfficeComponent.NONE)
                                {
                                    switch (OFFICEINSTALLED.ppt)
                                    {
                                        case OfficeComponent.PPT2007ORABOVE: bPpt2007 = true; break;
                                        default: break;
                                    }
                                    if (objMSOfficeFileDetails.OfficeVersion == OfficeComponent.PPT2007ORABOVE)
                                    {
                                        if (bPpt2007)
                                        {
                                            axFramerControl1.Open(m_AttachmentPath);
                                            pnlBack.Enabled = false;
                                        }
                                        else
                                        {
                                            axFramerControl1.Visible = false;
                                            webBrowser_AttachmentPreview.Visible = true;
                                            webBrowser_AttachmentPreview.Navigate(MessageClass.str_Image_NoPreviewAvailableFilePath);
                                        }
                                    }
                                    else if (objMSOfficeFileDetails.OfficeVersion == OfficeComponent.PPT2003ORBELOW)
                                    {
                                        if (bPpt2007)
                                        {
                                            axFramerControl1.Open(m_AttachmentPath);
                                            pnlBack.Enabled = false;
                                        }
                                        else
                                        {
                                            axFramerControl1.Open(m_AttachmentPath);
                                            pnlBack.Enabled = false;
                                        }
                                    }
                                }
                                else
                                {
                                    axFramerControl1.Visible = false;
                                    webBrowser_AttachmentPreview.Visible = true;
                                    webBrowser_AttachmentPreview.Navigate(m_AttachmentPath);
                                }

                            }
                            #endregion
                        }
                        else
                        {
                            // With no file details available, the browser is given the file path
                            // to open.
                            axFramerControl1.Visible = false;
                            webBrowser_AttachmentPreview.Visible = true;
                            webBrowser_AttachmentPreview.Navigate(m_AttachmentPath);
                        }

                    }
                    else if (strExtention.ToLower().Equals(".pdf"))
                    {
                        try
                        {
                            // Clearing the panel takes the browser and the framer out of it,
                            // leaving only the PDF control that is added below.
                            pnlBack.Controls.Clear();
                            // The PDF control is built once per form. The visibility lines after
                            // this block repeat the hiding, so a later load ends in the same state
                            // as the first.
                            if (m_objPdfPreviewControl == null)
                            {
                                m_objPdfPreviewControl = new SysPDFPreview();
                                pnlBack.Controls.Add(m_objPdfPreviewControl);

                                webBrowser_AttachmentPreview.Visible = false;
                                axFramerControl1.Visible = false;
                                m_objPdfPreviewControl.Visible = true;
                            }

                            if (webBrowser_AttachmentPreview != null)
                            {
                                webBrowser_AttachmentPreview.Visible = false;
                            }
                            if (axFramerControl1 != null)
                            {
                                axFramerControl1.Visible = false;
                            }
                            m_objPdfPreviewControl.Visible = true;

                            // FullPath, PreviewFolderPath and FileByteArray are all set after
                            // docking, so the PDF control receives both the path and the raw
                            // bytes.
                            pnlBack.Dock = DockStyle.Fill;
                            m_objPdfPreviewControl.Dock = DockStyle.Fill;
                            m_objPdfPreviewControl.FullPath = m_AttachmentPath;
                            m_objPdfPreviewControl.PreviewFolderPath = MailControl.m_strPreViewFolderPath;
                            m_objPdfPreviewControl.FileByteArray = m_objAttachmentByteArray;
                        }
                        catch (Exception ex)
                        {
                            MessageClass.m_objLogFile.LogError("AttachmentPreview", "AttachmentPreview_Load", ex);
                        }
                    }
                    else
                    {
                        // Any other supported file goes to the browser. The PDF control is hidden
                        // and the framer is taken out of the panel, so the browser fills it alone.
                        if (m_objPdfPreviewControl != null)
                        {
                            m_objPdfPreviewControl.Visible = false;
                        }
                        if (axFramerControl1 != null)
                        {
                            pnlBack.Controls.Remove(axFramerControl1);
                            axFramerControl1.Visible = false;
                        }
                        webBrowser_AttachmentPreview.Visible = true;
                        webBrowser_AttachmentPreview.Dock = DockStyle.Fill;
                        webBrowser_AttachmentPreview.ScriptErrorsSuppressed = true;
                        // The Navigated handler removes itself after its first call, so this
                        // refresh runs once for each subscription.
                        webBrowser_AttachmentPreview.Navigated += new WebBrowserNavigatedEventHandler(webBrowser_AttachmentPreview_Navigated);
                        webBrowser_AttachmentPreview.Navigate(m_AttachmentPath);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.LogError("AttachmentPreview", "AttachmentPreview_Load", ex);
            }
            finally
            {
                // Runs on every exit, including the early returns and the logged failures, so the
                // flag that showProcess cleared is set to true again.
                MessageClass.obj_isCopyDone = true;
            }
        }
        /// <summary>
        /// Re-enables the whole form when the browser finishes loading a document. It is subscribed
        /// only in browser mode.
        /// </summary>
        private void webBrowser_AttachmentPreview_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            this.Enabled = true;
        }
        /// <summary>
        /// A one-shot handler: it refreshes the browser after the first navigation and then removes
        /// itself.
        /// </summary>
        private void webBrowser_AttachmentPreview_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            webBrowser_AttachmentPreview.Refresh();
            // Removal works with a freshly created delegate because delegates to the same method
            // on the same object compare equal.
            webBrowser_AttachmentPreview.Navigated -= new WebBrowserNavigatedEventHandler(webBrowser_AttachmentPreview_Navigated);

        }
        /// <summary>
        /// Creats the NO preview available.
        /// </summary>
        public void CreateNOpreviewAvailable()
        {
            byte[] imgArray = null;
            try
            {
                imgArray = MessageClass.NoPreviewAvailableBytes;

                string strDirectoryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Writes MessageClass.NoPreviewAvailableBytes to NoPreviewAvailable.gif beside the
                // executing assembly, but only when no file of that name exists, so an existing
                // file is left as it is. Failures, such as a folder the process cannot write to or
                // null bytes, are logged.
                if (!File.Exists(strDirectoryPath + "\\NoPreviewAvailable.gif"))
                {
                    FileStream objFileStream = new FileStream(strDirectoryPath + "\\NoPreviewAvailable.gif", FileMode.Create);
                    objFileStream.Write(imgArray, 0, imgArray.Length);
                    objFileStream.Close();
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.LogError("AttachmentPreview", "CreateNOpreviewAvailable", ex);
            }
            finally
            {
                imgArray = null;
            }
        }
        /// <summary>
        /// Clears the shared obj_isCopyDone flag. Load's finally block sets it back to true, so the
        /// expected order is showProcess, then loading the form.
        /// </summary>
        internal void showProcess()
        {
            try
            {
                MessageClass.obj_isCopyDone = false;
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.LogError("AttachmentPreview", "showProcess", ex);
            }
        }

        /// <summary>
        /// Gets the type and Office version of an MS Office file
        /// </summary>
        /// <param name="FilePath">The path of the file</param>
        /// <returns>The file details, or null if the file is not an MS Office file</returns>
        private MSOfficeFileDetails GetMSOfficeFileVersionAndType(string FilePath)
        {
            // The table is rebuilt on every call. Keys are lowercase extensions without the dot,
            // and each value gives the app type and the Office level that the format needs.
            Dictionary<string, MSOfficeFileDetails> MSOfficefileExtensions = new Dictionary<string, MSOfficeFileDetails>();
            MSOfficeFileDetails FileObject = null;
            try
            {
                MSOfficefileExtensions.Add("docx", new MSOfficeFileDetails("docx", MSOfficeFileType.Word, OfficeComponent.WORD2007ORABOVE));
                MSOfficefileExtensions.Add("docm", new MSOfficeFileDetails("docm", MSOfficeFileType.Word, OfficeComponent.WORD2007ORABOVE));
                MSOfficefileExtensions.Add("dotx", new MSOfficeFileDetails("dotx", MSOfficeFileType.Word, OfficeComponent.WORD2007ORABOVE));
                MSOfficefileExtensions.Add("dotm", new MSOfficeFileDetails("dotm", MSOfficeFileType.Word, OfficeComponent.WORD2007ORABOVE));
                MSOfficefileExtensions.Add("xlsx", new MSOfficeFileDetails("xlsx", MSOfficeFileType.Excel, OfficeComponent.EXCEL2007ORABOVE));
                MSOfficefileExtensions.Add("xlsm", new MSOfficeFileDetails("xlsm", MSOfficeFileType.Excel, OfficeComponent.EXCEL2007ORABOVE));
                MSOfficefileExtensions.Add("xltx", new MSOfficeFileDetails("xltx", MSOfficeFileType.Excel, OfficeComponent.EXCEL2007ORABOVE));
                MSOfficefileExtensions.Add("xltm", new MSOfficeFileDetails("xltm", MSOfficeFileType.Excel, OfficeComponent.EXCEL2007ORABOVE));
                MSOfficefileExtensions.Add("xlsb", new MSOfficeFileDetails("xlsb", MSOfficeFileType.Excel, OfficeComponent.EXCEL2007ORABOVE));
                MSOfficefileExtensions.Add("xlam", new MSOfficeFileDetails("xlam", MSOfficeFileType.Excel, OfficeComponent.EXCEL2007ORABOVE));
                MSOfficefileExtensions.Add("xll", new MSOfficeFileDetails("xll", MSOfficeFileType.Excel, OfficeComponent.EXCEL2007ORABOVE));
                MSOfficefileExtensions.Add("pptx", new MSOfficeFileDetails("pptx", MSOfficeFileType.Powerpoint, OfficeComponent.PPT2007ORABOVE));
                MSOfficefileExtensions.Add("pptm", new MSOfficeFileDetails("pptm", MSOfficeFileType.Powerpoint, OfficeComponent.PPT2007ORABOVE));
                MSOfficefileExtensions.Add("potx", new MSOfficeFileDetails("potx", MSOfficeFileType.Powerpoint, OfficeComponent.PPT2007ORABOVE));
                MSOfficefileExtensions.Add("potm", new MSOfficeFileDetails("potm", MSOfficeFileType.Powerpoint, OfficeComponent.PPT2007ORABOVE));
                MSOfficefileExtensions.Add("ppam", new MSOfficeFileDetails("ppam", MSOfficeFileType.Powerpoint, OfficeComponent.PPT2007ORABOVE));
                MSOfficefileExtensions.Add("ppsx", new MSOfficeFileDetails("ppsx", MSOfficeFileType.Powerpoint, OfficeComponent.PPT2007ORABOVE));
                MSOfficefileExtensions.Add("ppsm", new MSOfficeFileDetails("ppsm", MSOfficeFileType.Powerpoint, OfficeComponent.PPT2007ORABOVE));
                MSOfficefileExtensions.Add("doc", new MSOfficeFileDetails("doc", MSOfficeFileType.Word, OfficeComponent.WORD2003ORBELOW));
                MSOfficefileExtensions.Add("ppt", new MSOfficeFileDetails("ppt", MSOfficeFileType.Powerpoint, OfficeComponent.PPT2003ORBELOW));
                // csv is treated as an Excel file in the older format.
                MSOfficefileExtensions.Add("csv", new MSOfficeFileDetails("csv", MSOfficeFileType.Excel, OfficeComponent.EXCEL2003ORBELOW));
                MSOfficefileExtensions.Add("xls", new MSOfficeFileDetails("xls", MSOfficeFileType.Excel, OfficeComponent.EXCEL2003ORBELOW));
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.LogError("AttachmentPreview", "isMSOfficeFileOfVersion2007", ex);
            }
            try
            {
                // Both exceptions thrown here are caught below and logged, so a null path or a
                // path without an extension returns null instead of throwing.
                if (string.IsNullOrEmpty(FilePath))
                    throw new Exception("File Path is null.");

                string fileExtension = Path.GetExtension(FilePath);
                if (string.IsNullOrEmpty(fileExtension))
                    throw new Exception("Invalid File. File does not have any extension");
                // Example: "C:\tmp\Plan.DOCX" gives ".DOCX", which is trimmed to "DOCX" and looked
                // up as "docx".
                fileExtension = fileExtension.TrimStart(new char[] { '.' });
                if (MSOfficefileExtensions.ContainsKey(fileExtension.ToLower()))
                {
                    FileObject = MSOfficefileExtensions[fileExtension.ToLower()];
                }

            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.LogError("AttachmentPreview", "isMSOfficeFileOfVersion2007", ex);
            }
            return FileObject;
        }

        /// <summary>
        /// Returns true when the path's extension, ignoring case, is one of the 22 listed. A null
        /// path, a missing extension or any other extension gives false; the first two cases are
        /// also logged.
        /// </summary>
        private bool IsFileOfTypeMSOffice(string FilePath)
        {
            bool isMSOfficeFile = false;
            string[] fileExtensions = new string[] {"docx", "docm", "dotx", "dotm", "xlsx","xlsm", "xltx", "xltm", "xlsb", "xlam","xll",
                                                    "pptx", "pptm", "potx", "potm", "ppam", "ppsx", "ppsm", "doc", "ppt", "csv", "xls" };
            try
            {
                if (string.IsNullOrEmpty(FilePath))
                    throw new Exception("File Path is null.");

                string fileExtension = Path.GetExtension(FilePath);
                if (string.IsNullOrEmpty(fileExtension))
                    throw new Exception("Invalid File. File does not have any extension");
                fileExtension = fileExtension.TrimStart(new char[] { '.' });
                for (int i = 0; i < fileExtensions.Length; i++)
                {
                    try
                    {
                        if (fileExtensions[i] != "" && (fileExtensions[i].ToLower() == fileExtension.ToLower()))
                        {
                            isMSOfficeFile = true;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageClass.m_objLogFile.LogError("AttachmentPreview", "IsFileOfTypeMSOffice", ex);
                    }
                }


            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.LogError("AttachmentPreview", "IsFileOfTypeMSOffice", ex);
            }
            return isMSOfficeFile;
        }

        /// <summary>
        /// Finds the installed level of an app, given by its 2003-or-below member. It reads the App
        /// Paths registry entry for the app's executable, first under the current user and then
        /// under the local machine. Returns NONE when no path is found, when the path has no
        /// backslash, or when the argument is not one of the three members handled.
        /// </summary>
        private OfficeComponent GetOfficeComponentPath(OfficeComponent p_officeComponent)
        {
            string strOfficePath = string.Empty;
            string strOfficeComponentEXE = string.Empty;

            try
            {
                switch (p_officeComponent)
                {
                    case OfficeComponent.WORD2003ORBELOW:
                        strOfficeComponentEXE = "winword.exe";
                        break;
                    case OfficeComponent.EXCEL2003ORBELOW:
                        strOfficeComponentEXE = "excel.exe";
                        break;
                    case OfficeComponent.PPT2003ORBELOW:
                        strOfficeComponentEXE = "powerpnt.exe";
                        break;
                    default:
                        break;
                }

                RegistryKey rk = Registry.CurrentUser;
                try
                {
                    // A key with no Path value makes ToString throw on null. That is logged, and
                    // the local machine is tried next.
                    rk = rk.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\" + strOfficeComponentEXE, false);
                    if (rk != null)
                        strOfficePath = rk.GetValue("Path").ToString();
                }
                catch (Exception ex)
                {
                    MessageClass.m_objLogFile.LogError("AttachmentPreview", "GetOfficeComponentPath", ex);
                }
                // rk is set to the local machine root here, so the Close below acts on whichever
                // key was assigned last.
                rk = Registry.LocalMachine;
                if (string.IsNullOrEmpty(strOfficePath))
                {
                    try
                    {
                        rk = rk.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\" + strOfficeComponentEXE, false);
                        if (rk != null)
                            strOfficePath = rk.GetValue("Path").ToString();
                    }
                    catch (Exception ex)
                    {
                        MessageClass.m_objLogFile.LogError("AttachmentPreview", "GetOfficeComponentPath", ex);
                    }
                }

                if (rk != null)
                    rk.Close();

            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.LogError("AttachmentPreview", "GetOfficeComponentPath", ex);
                return OfficeComponent.NONE;
            }

            // The version comes from the last folder in the path. Example: "C:\Apps\Office12\" is
            // trimmed to "C:\Apps\Office12", whose last segment "Office12" ends in "12". Version
            // 12 then maps to the 2007-or-above member.
            if (!string.IsNullOrEmpty(strOfficePath))
            {
                string strDetails = string.Empty;
                int version = 0;
                strOfficePath = strOfficePath.TrimEnd(new char[] { '\\' });

                if (strOfficePath.LastIndexOf('\\') != -1)
                {
                    strDetails = strOfficePath.Substring(strOfficePath.LastIndexOf('\\'));
                    strDetails = strDetails.Trim(new char[] { '\\' });
                    // A last folder named just "Office" is read as version 11.
                    if (strDetails.ToUpper() == "OFFICE")
                        strDetails = "11";
                    try
                    {
                        // Only the last two characters are parsed. A segment shorter than two
                        // characters, or one ending in a non-numeric pair such as "e9", leaves the
                        // version at 0 and maps to the 2003-or-below member.
                        if (strDetails.Length >= 2)
                        {
                            strDetails = strDetails.Substring(strDetails.Length - 2);
                            version = Convert.ToInt32(strDetails);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageClass.m_objLogFile.LogError("AttachmentPreview", "GetOfficeComponentPath", ex);
                    }
                    switch (p_officeComponent)
                    {
                        case OfficeComponent.WORD2003ORBELOW:
                            // 12 is the threshold: 11 and below give the older member, and 12 and
                            // above give the newer one.
                            if (version >= 12)
                            {
                                return OfficeComponent.WORD2007ORABOVE;
                            }
                            return OfficeComponent.WORD2003ORBELOW;
                        case OfficeComponent.EXCEL2003ORBELOW:
                            if (version >= 12)
                            {
                                return OfficeComponent.EXCEL2007ORABOVE;
                            }
                            return OfficeComponent.EXCEL2003ORBELOW;
                        case OfficeComponent.PPT2003ORBELOW:
                            if (version >= 12)
                            {
                                return OfficeComponent.PPT2007ORABOVE;
                            }
                            return OfficeComponent.PPT2003ORBELOW;
                        default:
                            break;
                    }
                }

            }
            return OfficeComponent.NONE;
        }

        /// <summary>
        /// Cancels any navigation whose URL starts with either prefix below and sends the browser
        /// to the no-preview image instead. Any failure here is logged.
        /// </summary>
        private void webBrowser_AttachmentPreview_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            try
            {
                string url = e.Url.ToString();
                if (url.StartsWith("res://ieframe.dll/navcancl.htm") || url.StartsWith("res://ieframe.dll/dnserror"))
                {
                    e.Cancel = true;
                    webBrowser_AttachmentPreview.Navigate(MessageClass.str_Image_NoPreviewAvailableFilePath);
                }
            }
            catch (Exception ex)
            {
                MessageClass.m_objLogFile.LogError("AttachmentPreview", "webBrowser_AttachmentPreview_Navigating", ex);
            }
        }

        /// <summary>
        /// Deletes the file at the attachment path if it exists, ignoring failures such as a file
        /// that is still held open. It then zeroes the byte array before dropping it, so the
        /// attachment bytes do not stay in that array.
        /// </summary>
        private void AttachmentPreview_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!string.IsNullOrEmpty(m_AttachmentPath) && File.Exists(m_AttachmentPath))
            {
                try
                {
                    File.Delete(m_AttachmentPath);
                }
                catch { }
            }
            if (m_objAttachmentByteArray != null)
            {
                Array.Clear(m_objAttachmentByteArray, 0, m_objAttachmentByteArray.Length);
                m_objAttachmentByteArray = null;
            }
        }
        #endregion

        #region DesignerCode
        /// <summary>
        /// Disposes the designer's component container before the base form does its own disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttachmentPreview));
            this.webBrowser_AttachmentPreview = new System.Windows.Forms.WebBrowser();
            this.pnlBack = new System.Windows.Forms.Panel();
            this.axFramerControl1 = new AxDSOFramer.AxFramerControl();
            this.pnlBack.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axFramerControl1)).BeginInit();
            this.SuspendLayout();
            // 
            // webBrowser_AttachmentPreview
            // 
            this.webBrowser_AttachmentPreview.AllowWebBrowserDrop = false;
            this.webBrowser_AttachmentPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser_AttachmentPreview.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser_AttachmentPreview.Location = new System.Drawing.Point(0, 0);
            this.webBrowser_AttachmentPreview.Margin = new System.Windows.Forms.Padding(0);
            this.webBrowser_AttachmentPreview.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser_AttachmentPreview.Name = "webBrowser_AttachmentPreview";
            this.webBrowser_AttachmentPreview.Size = new System.Drawing.Size(794, 572);
            this.webBrowser_AttachmentPreview.TabIndex = 0;
            this.webBrowser_AttachmentPreview.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser_AttachmentPreview_Navigating);
            // 
            // pnlBack
            // 
            this.pnlBack.Controls.Add(this.webBrowser_AttachmentPreview);
            this.pnlBack.Controls.Add(this.axFramerControl1);
            this.pnlBack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBack.Location = new System.Drawing.Point(0, 0);
            this.pnlBack.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBack.Name = "pnlBack";
            this.pnlBack.Size = new System.Drawing.Size(794, 572);
            this.pnlBack.TabIndex = 1;
            // 
            // axFramerControl1
            // 
            this.axFramerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axFramerControl1.Enabled = true;
            this.axFramerControl1.Location = new System.Drawing.Point(0, 0);
            this.axFramerControl1.Name = "axFramerControl1";
            this.axFramerControl1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axFramerControl1.OcxState")));
            this.axFramerControl1.Size = new System.Drawing.Size(794, 572);
            this.axFramerControl1.TabIndex = 1;
            // 
            // AttachmentPreview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(794, 572);
            this.Controls.Add(this.pnlBack);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AttachmentPreview";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Attachment Preview";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AttachmentPreview_FormClosing);
            this.Load += new System.EventHandler(this.AttachmentPreview_Load);
            this.pnlBack.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.axFramerControl1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Nested Structures
        // The office components that can be installed on a machine.
        internal enum OfficeComponent
        {
            /// <summary>
            /// NONE means the app was not found. The other members pair each app with its older or
            /// newer format level, and they describe both installed apps and what a file needs.
            /// </summary>
            NONE, WORD2003ORBELOW, WORD2007ORABOVE, EXCEL2003ORBELOW, EXCEL2007ORABOVE, PPT2003ORBELOW, PPT2007ORABOVE
        }
        // Contains the office app type and its installed version on the machine.
        internal class OfficeComponentVersion
        {
            /// <summary>
            /// Each field holds a member for its own app, or NONE, as returned by
            /// GetOfficeComponentPath.
            /// </summary>
            internal OfficeComponent word;
            internal OfficeComponent excel;
            internal OfficeComponent ppt;

            internal OfficeComponentVersion(OfficeComponent word, OfficeComponent excel, OfficeComponent ppt)
            {
                this.word = word;
                this.excel = excel;
                this.ppt = ppt;
            }
        }
        // The various Microsoft Office application types.
        internal enum MSOfficeFileType
        {
            Word, Powerpoint, Excel
        }
        // Contains the details about the Microsoft Office file.

        internal class MSOfficeFileDetails
        {
            internal string extension;
            internal MSOfficeFileType FileType;
            /// <summary>
            /// The constructor replaces this initial value with its argument.
            /// </summary>
            internal OfficeComponent OfficeVersion = OfficeComponent.EXCEL2007ORABOVE;
            internal MSOfficeFileDetails(string ext, MSOfficeFileType filetype, OfficeComponent officeVer)
            {
                extension = ext;
                FileType = filetype;
                OfficeVersion = officeVer;
            }

        }
        #endregion
    }
}
