/*
 * Renders a PDF's bytes as a scrollable stack of page images. Setting FileByteArray clears the
 * control and opens the bytes with Docnet at scale 1.0. For each page, it copies the rendered
 * pixels into a bitmap and shows it in a new PictureBox placed below the previous one. Any failure
 * while reading or rendering empties the control again and appends the error to the shared log
 * file. FullPath and PreviewFolderPath are only stored here.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Docnet.Core;
using Docnet.Core.Models;
using Docnet.Core.Readers;
using SelriVel.LocalLibrary;

namespace SelriVel.DSO
{
    /// <summary>
    /// Shows a PDF attachment's pages.
    /// </summary>
    public class SysPDFPreview : UserControl
    {
        byte[] m_objFileByteArray;

        public string FullPath { get; set; }
        public string PreviewFolderPath { get; set; }

        /// <summary>
        /// The PDF's bytes: setting them shows its pages one under the other, scrolling when they don't fit.
        /// </summary>
        public byte[] FileByteArray
        {
            get { return m_objFileByteArray; }
            set
            {
                m_objFileByteArray = value;
                // Clearing first drops the previous PDF's pages, so they are not stacked with the
                // new ones.
                Controls.Clear();
                AutoScroll = true;
                try
                {
                    using (IDocReader objDocReader = DocLib.Instance.GetDocReader(value, new PageDimensions(1.0)))
                    {
                        // top is the y position of the next page: with pages 800 and 600 tall, the
                        // second page starts at 810 and a third at 1420.
                        int top = 0;
                        for (int i = 0; i < objDocReader.GetPageCount(); i++)
                        {
                            using (IPageReader objPageReader = objDocReader.GetPageReader(i))
                            {
                                int width = objPageReader.GetPageWidth();
                                int height = objPageReader.GetPageHeight();
                                Bitmap objPageImage = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                                BitmapData objBitmapData = objPageImage.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                                byte[] objPixels = objPageReader.GetImage();
                                // The copy fills the bitmap row by row only if the rendered buffer
                                // holds width × height × 4 bytes, the layout of a 32-bit bitmap.
                                Marshal.Copy(objPixels, 0, objBitmapData.Scan0, objPixels.Length);
                                objPageImage.UnlockBits(objBitmapData);

                                PictureBox objPage = new PictureBox();
                                objPage.BackColor = Color.White;
                                objPage.Image = objPageImage;
                                objPage.SetBounds(0, top, width, height);
                                Controls.Add(objPage);
                                top += height + 10;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Removes any pages already added, so a PDF that fails partway shows nothing
                    // rather than some of its pages.
                    Controls.Clear();
                    MessageClass.m_objLogFile.LogError("SysPDFPreview", "FileByteArray", ex);
                }
            }
        }
    }
}
