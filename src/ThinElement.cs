/*
 * Stores the add-in's single instance in s_addin when the platform constructs it, so MyAddin can
 * hand it to GUI windows attached with AttachAsTopLevelForm. Run opens that window when the task
 * loads.
 */
namespace thinelement
{
    using Bentley.MstnPlatformNET;
    using System;

    [AddIn(MdlTaskID = "thinelement")]
    internal sealed class ThinElement : AddIn
    {
        private static ThinElement s_addin = null;

        private ThinElement(IntPtr mdlDesc) : base(mdlDesc)
        {
            s_addin = this;
        }

        internal static ThinElement MyAddin
        {
            get { return s_addin; }
        }

        protected override int Run(string[] commandLine)
        {
            GUI gui = new GUI();
            gui.Name = "MS_ThinElement";
            gui.AttachAsTopLevelForm(MyAddin, true);
            gui.Show();
            return 0;
        }
    }
}
