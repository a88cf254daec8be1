// A plain stand-in for the DSO framer ActiveX control (dsoframer.ocx), which hosts Microsoft Office
// and cannot run here: it has the members AttachmentPreview calls, and Open shows the document's path.
using System.ComponentModel;
using System.Windows.Forms;

namespace AxDSOFramer
{
    public class AxFramerControl : Label, ISupportInitialize
    {
        public bool Menubar { get; set; }
        public bool MenuAccelerators { get; set; }
        public bool Toolbars { get; set; }
        public bool Titlebar { get; set; }
        public DSOFramer.dsoActivationPolicy ActivationPolicy { get; set; }
        public AxHost.State OcxState { get; set; }

        public void Open(object document)
        {
            Text = document.ToString();
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DSOFramer
{
    public enum dsoActivationPolicy
    {
        dsoKeepUIActiveOnAppDeactive = 1
    }
}
