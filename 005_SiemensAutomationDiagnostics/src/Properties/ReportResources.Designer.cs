namespace Siemens.Automation.Diagnostics.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class ReportResources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ReportResources()
        {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Siemens.Automation.Diagnostics.Properties.ReportResources", typeof(ReportResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        
        internal static string Collect {
            get {
                return ResourceManager.GetString("Collect", resourceCulture);
            }
        }
        
        internal static string DataCollectionPolicy {
            get {
                return ResourceManager.GetString("DataCollectionPolicy", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Gears {
            get {
                object obj = ResourceManager.GetObject("Gears", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string HeadingAddFilesDialog {
            get {
                return ResourceManager.GetString("HeadingAddFilesDialog", resourceCulture);
            }
        }
        
        internal static string HeadingButtonCloseText {
            get {
                return ResourceManager.GetString("HeadingButtonCloseText", resourceCulture);
            }
        }
        
        internal static string HeadingButtonDetailsExpand {
            get {
                return ResourceManager.GetString("HeadingButtonDetailsExpand", resourceCulture);
            }
        }
        
        internal static string HeadingButtonDetailsHide {
            get {
                return ResourceManager.GetString("HeadingButtonDetailsHide", resourceCulture);
            }
        }
        
        internal static string HeadingMbCanSendFailed {
            get {
                return ResourceManager.GetString("HeadingMbCanSendFailed", resourceCulture);
            }
        }
        
        internal static string HeadingMbError {
            get {
                return ResourceManager.GetString("HeadingMbError", resourceCulture);
            }
        }
        
        internal static string HeadingMbSaveFailed {
            get {
                return ResourceManager.GetString("HeadingMbSaveFailed", resourceCulture);
            }
        }
        
        internal static string HeadingMbTooManyFiles {
            get {
                return ResourceManager.GetString("HeadingMbTooManyFiles", resourceCulture);
            }
        }
        
        internal static string HeadingProgressFormCollect {
            get {
                return ResourceManager.GetString("HeadingProgressFormCollect", resourceCulture);
            }
        }
        
        internal static string HeadingProgressFormSend {
            get {
                return ResourceManager.GetString("HeadingProgressFormSend", resourceCulture);
            }
        }
        
        internal static string HeadingSaveReportDialog {
            get {
                return ResourceManager.GetString("HeadingSaveReportDialog", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Mail {
            get {
                object obj = ResourceManager.GetObject("Mail", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Merge {
            get {
                return ResourceManager.GetString("Merge", resourceCulture);
            }
        }
        
        internal static string MsgGeneralHeader {
            get {
                return ResourceManager.GetString("MsgGeneralHeader", resourceCulture);
            }
        }
        
        internal static string MsgMbBrowserError {
            get {
                return ResourceManager.GetString("MsgMbBrowserError", resourceCulture);
            }
        }
        
        internal static string MsgMbCannotCreate {
            get {
                return ResourceManager.GetString("MsgMbCannotCreate", resourceCulture);
            }
        }
        
        internal static string MsgMbCanSendFailedString1 {
            get {
                return ResourceManager.GetString("MsgMbCanSendFailedString1", resourceCulture);
            }
        }
        
        internal static string MsgMbCanSendFailedString2 {
            get {
                return ResourceManager.GetString("MsgMbCanSendFailedString2", resourceCulture);
            }
        }
        
        internal static string MsgMbCanSendFailedString3 {
            get {
                return ResourceManager.GetString("MsgMbCanSendFailedString3", resourceCulture);
            }
        }
        
        internal static string MsgMbCanSendFailedString4 {
            get {
                return ResourceManager.GetString("MsgMbCanSendFailedString4", resourceCulture);
            }
        }
        
        internal static string MsgMbError {
            get {
                return ResourceManager.GetString("MsgMbError", resourceCulture);
            }
        }
        
        internal static string MsgMbNoCollectPlugIns {
            get {
                return ResourceManager.GetString("MsgMbNoCollectPlugIns", resourceCulture);
            }
        }
        
        internal static string MsgMbSaveFailed {
            get {
                return ResourceManager.GetString("MsgMbSaveFailed", resourceCulture);
            }
        }
        
        internal static string MsgMbSaveFailedMessageNoZip {
            get {
                return ResourceManager.GetString("MsgMbSaveFailedMessageNoZip", resourceCulture);
            }
        }
        
        internal static string MsgMbSuccessErrors {
            get {
                return ResourceManager.GetString("MsgMbSuccessErrors", resourceCulture);
            }
        }
        
        internal static string MsgMbSuccessSuccess {
            get {
                return ResourceManager.GetString("MsgMbSuccessSuccess", resourceCulture);
            }
        }
        
        internal static string MsgMbSuccessThankYou {
            get {
                return ResourceManager.GetString("MsgMbSuccessThankYou", resourceCulture);
            }
        }
        
        internal static string MsgMbSuccessWarnings {
            get {
                return ResourceManager.GetString("MsgMbSuccessWarnings", resourceCulture);
            }
        }
        
        internal static string MsgMbTooManyFiles {
            get {
                return ResourceManager.GetString("MsgMbTooManyFiles", resourceCulture);
            }
        }
        
        internal static string MsgPhaseFinished {
            get {
                return ResourceManager.GetString("MsgPhaseFinished", resourceCulture);
            }
        }
        
        internal static string MsgPhaseStarted {
            get {
                return ResourceManager.GetString("MsgPhaseStarted", resourceCulture);
            }
        }
        
        internal static string MsgProgressFormInfoTextCollect {
            get {
                return ResourceManager.GetString("MsgProgressFormInfoTextCollect", resourceCulture);
            }
        }
        
        internal static string MsgProgressFormInfoTextSend {
            get {
                return ResourceManager.GetString("MsgProgressFormInfoTextSend", resourceCulture);
            }
        }
        
        internal static string MsgRestart {
            get {
                return ResourceManager.GetString("MsgRestart", resourceCulture);
            }
        }
        
        internal static string MsgSaveReportDialogUncompressedOnly {
            get {
                return ResourceManager.GetString("MsgSaveReportDialogUncompressedOnly", resourceCulture);
            }
        }
        
        internal static string MsgSizeOfAttachments {
            get {
                return ResourceManager.GetString("MsgSizeOfAttachments", resourceCulture);
            }
        }
        
        internal static string NT_HeadingADTitle {
            get {
                return ResourceManager.GetString("NT_HeadingADTitle", resourceCulture);
            }
        }
        
        internal static string Postprocess {
            get {
                return ResourceManager.GetString("Postprocess", resourceCulture);
            }
        }
        
        internal static string Preprocess {
            get {
                return ResourceManager.GetString("Preprocess", resourceCulture);
            }
        }
        
        internal static string Send {
            get {
                return ResourceManager.GetString("Send", resourceCulture);
            }
        }
    }
}
