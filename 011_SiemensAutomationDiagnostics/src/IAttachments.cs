using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace Siemens.Automation.Diagnostics
{
    #region IAttachment

    /// <summary>
    /// This interface allows access to the attribute of an attachment.
    /// </summary>
    public interface IAttachmentDescriptor
    {
        /// <summary>
        /// Getter for attachment file name
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// Getter for the attachment file path
        /// </summary>
        string FilePath { get; }

        /// <summary>
        /// Getter for the attachment purpose
        /// </summary>
        string Purpose { get; }

        /// <summary>
        /// Getter and setter for the exclude attribute
        /// </summary>
        bool Exclude { get; set; }

        /// <summary>
        /// Getter for allowance on modification
        /// </summary>
        bool CanModify { get; }
    }

    #endregion // IAttachmentDescriptor

    #region IAttachmentInfo

    /// <summary>
    /// This interface allows access to the attribute of an attachment.
    /// It also provides access to the plug-in info class which created this attachment.
    /// </summary>
    public interface IAttachmentInfo
    {
        /// <summary>
        /// The plug-in info object of the plug-in that contributed this attachment
        /// </summary>
        IPlugInInfo PlugInInfo { get; }

        /// <summary>
        /// The attachment file name; this still maps to the attachment file located
        /// in the plug-in data folder in the zipped report.
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// The attachment file path; this still maps to the attachment file located
        /// in the plug-in data folder in the zipped report.
        /// </summary>
        string FilePath { get; }

        /// <summary>
        /// For attachment files that are compressed into a new location this property
        /// returns the original file name.
        /// </summary>
        string OriginalFileName { get; }

        /// <summary>
        /// For attachment files that are compressed into a new location this property
        /// returns the original file path.
        /// </summary>
        string OriginalFilePath { get; }

        /// <summary>
        /// The attachment file purpose. 
        /// 
        /// This is the "content" attribute of the plug-in attachment tag.
        /// </summary>
        string Purpose { get; }

        /// <summary>
        /// This property is used to exclude or include an individual
        /// attachment in a report.
        /// </summary>
        bool Exclude { get; set; }

        /// <summary>
        /// This property returns true if this attachment cannot
        /// be processed due to some error
        /// </summary>
        bool HasError { get; }

        /// <summary>
        /// If HasError is true, this property contains a description
        /// of this error.
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        /// Size of attachment file.
        /// </summary>
        long Size { get; }
    }

    /// <summary>
    /// This interface is used to provide attachment information.
    /// This way it maybe used by any component which collects data.
    /// </summary>
    public interface IAttachmentReader
    {
        /// <summary>
        /// Collection of all attachment informations
        /// </summary>
        Collection<IAttachmentDescriptor> Attachments { get; }
    }

    #endregion // IAttachmentInfo

    #region IAttachmentWriter

    /// <summary>
    /// This interface is used to set attachment information from within a plug-in
    /// via reference (HTML link in plug-in report XML)
    /// </summary>
    public interface IAttachmentWriter
    {
        /// <summary>
        ///  Remember the attachments delivered by a plug-in.
        /// </summary>
        /// <param name="attachment">Relative path </param>
        /// <param name="purpose">Purpose of the attachment (e.g. screenshot, screen dump ...)</param>
        /// <param name="excluded">If true, this attachment is switched off for the report</param>
        void AddAttachments(string attachment, string purpose, bool excluded);

        /// <summary>
        /// See 3 parameter function for reference.
        /// </summary>
        /// <param name="attachment"></param>
        /// <param name="purpose"></param>
        void AddAttachments(string attachment, string purpose);

        /// <summary>
        /// See 3 parameter function for reference.
        /// </summary>
        /// <param name="attachment"></param>
        void AddAttachments(string attachment);

        /// <summary>
        ///  Remember the attachments delivered by a plug-in.
        /// </summary>
        /// <param name="attachments">Relative path </param>
        /// <param name="purpose">Purpose of the attachment (e.g. screenshot, screen dump ...)</param>
        /// <param name="excluded">If true, this attachment is switched off for the report</param>
        void AddAttachments(string[] attachments, string purpose, bool excluded);

        /// <summary>
        /// See 3 parameter function for reference.
        /// </summary>
        /// <param name="attachments"></param>
        /// <param name="purpose"></param>
        void AddAttachments(string[] attachments, string purpose);

        /// <summary>
        /// See 3 parameter function for reference.
        /// </summary>
        /// <param name="attachments"></param>
        void AddAttachments(string[] attachments);
    }

    #endregion // IAttachmentWriter
}
