/*
 * Reads an XML undo stack from a named shared memory section for one process and copies it into
 * the diagnostics report as nested items and properties. CollectData builds the section name from
 * a fixed prefix plus the configured process id, loads the stream into an XML document and passes
 * the UndoStack element to WriteUndoStack. From there a set of recursive Write methods walks the
 * XML by element name. Recognized leaf elements become properties through WritePropertyElement,
 * recognized containers become sub-items, and unknown names are skipped, except under Limits and
 * CommandObjects, where they throw. Exceptions raised while opening, reading or walking are caught
 * and written to the warnings report instead of being propagated.
 */
#region using directives

using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Xml;
using System.Xml.XPath;
using Siemens.Automation.Basics.Xml;
using Siemens.Automation.Diagnostics.Common;

#endregion

namespace Siemens.Automation.Diagnostics.PlugIn.UndoStack
{
  
  /// <summary>
  /// Class implementing a PlugIn to collect the undo stack of STEP7
  /// </summary>
  /// <example>
  /// <strong>Usage</strong>
  ///
  /// <para>
  /// The following sample does show how to setup a plug-in element to collect the command stack of the STEP7 engineering system.
  /// </para>
  /// <code>
  /// &lt;PlugIn Name="COMMAND-STACK" ClassType="Siemens.Automation.Diagnostics.PlugIn.UndoStack.UndoStackWriter" Enable="yes"&gt;
  ///    &lt;Command /&gt;
  ///    &lt;ReportConfiguration /&gt;
  /// &lt;/PlugIn&gt;
  /// </code>
  /// </example>
  /// 
  /// <remarks>
  /// <para>
  /// The command stack is only valid while STEP7 is running.
  /// </para>
  /// </remarks>
  public class UndoStackWriter : PlugInBaseReport, ICollect
  {
    /// <summary>
    /// Item and property names used in the warnings report; ErrorReadingStream is put in front of
    /// the exception message, which is why it ends with a space.
    /// </summary>
    const string Item = "Item";
    const string Exception = "Exception";
    const string ErrorReason = "Reason";
    const string ErrorNotAvailableMessage = "No undo stack trace available";
    const string ErrorReadingStream = "UndoStack error reading memory stream! ";

    // Constants for XML parsing
    const string UndoStack = "UndoStack";

    /// <summary>
    /// CommandStack names the top-level report item and also the sub-item that groups nested
    /// StackItem elements inside a stack item.
    /// </summary>
    const string CommandStack = "CommandStack";

    /// <summary>
    /// Matching is by exact, case-sensitive string equality with XmlNode.Name, and
    /// WritePropertyElement reuses the element name as the report property name, so changing any of
    /// these values changes both what is recognized and what is written.
    /// </summary>
    const string StackItem = "StackItem";
    const string CommandId = "CommandId";
    const string UndoAction = "UndoAction";
    const string CommandResult = "CommandResult";
    const string Limits = "Limits";
    const string VirtualMemory = "VirtualMemory";
    const string GDIHandles = "GDIHandles";
    const string UserHandles = "UserHandles";
    const string CommandObjects = "CommandObjects";
    const string CommandObject = "CommandObject";
    const string CommandObjectName = "CommandObjectName";
    const string CommandObjectType = "CommandObjectType";
    const string ObjectId = "ObjectId";
    const string CommandArguments = "CommandArguments";
    const string CommandArgument = "CommandArgument";
    const string CommandArgumentKey = "Key";
    const string CommandArgumentValue = "Value";

    /// <summary>
    /// The spelling of WorkingContextHierachy must match the element name in the XML exactly, or
    /// the whole hierarchy is silently skipped.
    /// </summary>
    const string WorkingContextHierachy = "WorkingContextHierachy";
    const string WorkingContext = "WorkingContext";
    const string IsViewContext = "IsViewContext";
    const string WorkingContextEnvironment = "WorkingContextEnvironment";
    const string Scope = "Scope";
    const string ProjectName = "ProjectName";
    const string ParentWorkingContext = "ParentWorkingContext";

    const string Persistence = "Persistence";
    const string PersistenceId = "PersistenceId";
    const string IsModified = "IsModified";
    const string IsOpen = "IsOpen";
    const string IsProjectConversionActive = "IsProjectConversionActive";
    #region Dispatch

    /// <summary>
    /// Collect Data of plug-in UndoStackWriter.
    /// </summary>
    /// <param name="data">
    /// Report of plug in.
    /// </param>
    /// <param name="warnings">
    /// Warning report of plug in.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para>
    /// Parameter <c>data</c> or <c>warnings</c> is <c>null</c>.
    /// </para>
    /// </exception>
    [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "According to PE architects it is allowed to dispose .Net objects more than once.")]
    #pragma warning disable 3006
    protected virtual void CollectData(IReportWriter data, IReportWriter warnings, IAttachmentWriter attachments, IXPathNavigable customData, IGenericPlugInData genericData)
    #pragma warning restore 3006
    {
      // These checks repeat those of the interface wrapper so that derived classes or callers of
      // this virtual method get the same argument errors.
      if (data == null)
      {
        throw new ArgumentNullException("data", "The parameter 'data' is null");
      }

      if (warnings == null)
      {
        throw new ArgumentNullException("warnings", "The parameter 'warnings' is null.");
      }

      // If either configuration is missing, the method returns without writing data or a warning.
      if (IsReportConfigurationPresent && IsGlobalConfigurationPresent)
      {
        try
        {
                  // The process id is appended with no separator; for example, process id 1234
                  // gives the name Local\Siemens.Automation.Diagnostics.2014.UndoStack1234.
                  string commonPart = "Local\\Siemens.Automation.Diagnostics.2014.UndoStack";
                  int processId = this.GlobalConfiguration.ProcessId;
                  string processSpecificPart = processId.ToString(CultureInfo.InvariantCulture);
                  using (SharedMemoryStream memoryStream = SharedMemoryStream.Open(commonPart + processSpecificPart))
                        {
                    try
                    {
                      // A null stream means no section exists under that name, which is reported
                      // as a reason rather than as an exception.
                      if (memoryStream != null)
                      {
                        // Rewinds so the XML is always read from the beginning of the section.
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        // Disposing the StreamReader also closes the underlying stream, so the
                        // outer using disposes it a second time; the suppression attribute on the
                        // method covers this.
                        using (var streamReader = new StreamReader(memoryStream))
                        {
                          var xmlDoc = new SecureXmlDocument();
                          xmlDoc.Load(streamReader);
                          // If no UndoStack element exists at the document root, commandStackNode
                          // is null, WriteUndoStack throws on root.ChildNodes, and the inner catch
                          // records the message.
                          XmlNode commandStackNode = xmlDoc.SelectSingleNode(UndoStack);
                          // The CommandStack item is created before the walk, so any items written
                          // before an exception stay in the report.
                          IItemWriter commandStack = data.CreateItem(CommandStack);

                          WriteUndoStack(commandStackNode, commandStack);
                        }
                      }
                      else
                      {
                        warnings.CreateItem(Item).CreateProperty(ErrorReason, ErrorNotAvailableMessage);
                      }
                    }
                    catch (Exception exception)
                    {
                      // Covers loading and walking the XML; the outer catch also covers reading
                      // the process id, opening the section and disposing it.
                      warnings.CreateItem(Item).CreateProperty(Exception, ErrorReadingStream + exception.Message);
                    }
                  }
          }
          catch (Exception exception)
          {
            warnings.CreateItem(Item).CreateProperty(Exception, ErrorReadingStream + exception.Message);
          }
      }
    }

    #endregion

    #region ICollectImplementation

    /// <summary>
    /// All five arguments must be non-null, even though CollectData only uses data and warnings.
    /// </summary>
    void ICollect.CollectData(IReportWriter data, IReportWriter warnings, IAttachmentWriter attachments, IXPathNavigable customData, IGenericPlugInData genericData)
    {
      if (data == null)
      {
        throw new ArgumentNullException("data", "Value must not be null");
      }

      if (warnings == null)
      {
        throw new ArgumentNullException("warnings", "Value must not be null");
      }

      if (attachments == null)
      {
              throw new ArgumentNullException("attachments", "Value must not be null");
      }

      if (customData == null)
      {
              throw new ArgumentNullException("customData", "Value must not be null");
      }

      if (genericData == null)
      {
              throw new ArgumentNullException("genericData", "Value must not be null");
      }

      CollectData(data, warnings, attachments, customData, genericData);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Every child of the root becomes a StackItem sub-item, whatever its name; WriteStackItem then
    /// decides what of its content is kept.
    /// </summary>
    private void WriteUndoStack(XmlNode root, IItemWriter itemWriter)
    {
      foreach (XmlNode childNode in root.ChildNodes)
      {
        IItemWriter subItem = itemWriter.CreateSubItem(StackItem);
        WriteStackItem(childNode, subItem);
      }
    }

    /// <summary>
    /// Scalar children become properties on this item. Container children create a sub-item only
    /// when they have child nodes, so empty containers leave no trace. Nested StackItem elements
    /// recurse to any depth, and any other name is ignored.
    /// </summary>
    private void WriteStackItem(XmlNode xmlStackItem, IItemWriter stackItem)
    {
      IItemWriter commandStackWriter = null;
      foreach (XmlNode childNode in xmlStackItem.ChildNodes)
      {
        switch (childNode.Name)
        {
          case CommandId:
            WritePropertyElement(childNode, stackItem);
            break;
          case UndoAction:
            WritePropertyElement(childNode, stackItem);
            break;
          case CommandResult:
            WritePropertyElement(childNode, stackItem);
            break;
          case Limits:
            if (childNode.ChildNodes.Count > 0)
            {
              IItemWriter limitObjects = stackItem.CreateSubItem(Limits);
              WriteLimitObjects(childNode, limitObjects);
            }
            break;
          case CommandObjects:
            if (childNode.ChildNodes.Count > 0)
            {
              IItemWriter commandObjects = stackItem.CreateSubItem(CommandObjects);
              WriteCommandObjects(childNode, commandObjects);
            }
            break;
          case StackItem:
            // The grouping CommandStack sub-item is created only on the first nested StackItem and
            // reused for the ones after it, so two nested items produce one CommandStack holding
            // two StackItem entries.
            if (commandStackWriter == null)
            {
              commandStackWriter = stackItem.CreateSubItem(CommandStack);
            }
            IItemWriter subStackItem = commandStackWriter.CreateSubItem(StackItem);
            WriteStackItem(childNode, subStackItem);
            break;
          case CommandArguments:
            if (childNode.ChildNodes.Count > 0)
            {
              IItemWriter commandArguements = stackItem.CreateSubItem(CommandArguments);
              WriteCommandArguments(childNode, commandArguements);
            }
            break;
          case WorkingContextHierachy:
            if (childNode.ChildNodes.Count > 0)
            {
              IItemWriter workingContextHierarchy = stackItem.CreateSubItem(WorkingContextHierachy);
              WriteWorkingContextHierachy(childNode, workingContextHierarchy);
            }
            break;
          case Persistence:
            if (childNode.ChildNodes.Count > 0)
            {
              IItemWriter persistenceWriter = stackItem.CreateSubItem(Persistence);
              WritePersistence(childNode, persistenceWriter);
            }
            break;
        }
      }
    }

    /// <summary>
    /// Only inner Persistence elements are handled. Their fields are written directly onto the same
    /// persistenceWriter, so several inner elements give repeated property names on one item rather
    /// than separate sub-items.
    /// </summary>
    private void WritePersistence(XmlNode xmlNode, IItemWriter persistenceWriter)
    {
      foreach (XmlNode childNode in xmlNode.ChildNodes)
      {
        switch (childNode.Name)
        {
          case Persistence:
            WritePersistenceItems(childNode, persistenceWriter);
            break;
        }
      }
    }

    /// <summary>
    /// Only the four listed fields are copied; other children are ignored.
    /// </summary>
    private void WritePersistenceItems(XmlNode xmlNode, IItemWriter persistenceWriter)
    {
      foreach (XmlNode childNode in xmlNode.ChildNodes)
      {
        switch (childNode.Name)
        {
          case PersistenceId:
          case IsOpen:
          case IsModified:
          case IsProjectConversionActive:
            WritePropertyElement(childNode, persistenceWriter);
            break;
        }
      }
    }

    private void WriteCommandArguments(XmlNode xmlNode, IItemWriter commandArguements)
    {
      foreach (XmlNode childNode in xmlNode.ChildNodes)
      {
        switch (childNode.Name)
        {
          case CommandArgument:
            IItemWriter subItem = commandArguements.CreateSubItem(CommandArgument);
            WriteCommandArgument(childNode, subItem);
            break;
        }
      }
    }

    /// <summary>
    /// Key and Value become sibling properties of one CommandArgument sub-item.
    /// </summary>
    private void WriteCommandArgument(XmlNode subNode, IItemWriter commandArg)
    {
      foreach (XmlNode childNode in subNode.ChildNodes)
      {
        switch (childNode.Name)
        {
          case CommandArgumentKey:
          case CommandArgumentValue:
            WritePropertyElement(childNode, commandArg);
            break;
        }
      }
    }

    private void WriteWorkingContextHierachy(XmlNode xmlNode, IItemWriter workingContextHierarchy)
    {
      foreach (XmlNode childNode in xmlNode.ChildNodes)
      {
        switch (childNode.Name)
        {
          case WorkingContext:
            IItemWriter subItem = workingContextHierarchy.CreateSubItem(WorkingContext);
            WriteWorkingContext(childNode, subItem);
            break;
        }
      }
    }

    /// <summary>
    /// ParentWorkingContext recurses into this method, so a chain of parents becomes a chain of
    /// nested sub-items, each one level deeper than its child context.
    /// </summary>
    private void WriteWorkingContext(XmlNode subNode, IItemWriter workingContext)
    {
      foreach (XmlNode childNode in subNode.ChildNodes)
      {
        switch (childNode.Name)
        {
          case IsViewContext:
          case WorkingContextEnvironment:
          case Scope:
          case ProjectName:
            WritePropertyElement(childNode, workingContext);
            break;
          case ParentWorkingContext:
            IItemWriter subItem = workingContext.CreateSubItem(ParentWorkingContext);
            WriteWorkingContext(childNode, subItem);
            break;
        }
      }
    }

    /// <summary>
    /// This walk is strict: any other child node, including an XML comment whose Name is #comment,
    /// throws InvalidOperationException. The exception aborts the whole walk and ends up as a
    /// warning in CollectData.
    /// </summary>
    private void WriteLimitObjects(XmlNode xmlNode, IItemWriter limitObjects)
    {
      foreach (XmlNode childNode in xmlNode.ChildNodes)
      {
        switch (childNode.Name)
        {
          case VirtualMemory:
            WritePropertyElement(childNode, limitObjects);
            break;
          case GDIHandles:
            WritePropertyElement(childNode, limitObjects);
            break;
          case UserHandles:
            WritePropertyElement(childNode, limitObjects);
            break;
          default:
            throw new InvalidOperationException("Not expected element.");
        }
      }
    }

    /// <summary>
    /// As strict as WriteLimitObjects: any child that is not a CommandObject aborts the collection
    /// with an exception.
    /// </summary>
    private void WriteCommandObjects(XmlNode xmlNode, IItemWriter commandObjects)
    {
      foreach (XmlNode childNode in xmlNode.ChildNodes)
      {
        switch (childNode.Name)
        {
          case CommandObject:
            IItemWriter subItem = commandObjects.CreateSubItem(CommandObject);
            WriteCommandObject(childNode, subItem);
            break;
          default:
            throw new InvalidOperationException("Not expected element.");
        }
      }
    }

    private void WriteCommandObject(XmlNode subNode, IItemWriter commandObject)
    {
      foreach (XmlNode childNode in subNode.ChildNodes)
      {
        switch (childNode.Name)
        {
          case CommandObjectName:
            WritePropertyElement(childNode, commandObject);
            break;
          case CommandObjectType:
            WritePropertyElement(childNode, commandObject);
            break;
          case ObjectId:
            WritePropertyElement(childNode, commandObject);
            break;
        }
      }
    }
    /// <summary>
    /// InnerText joins the text of all descendants, so a child that has elements of its own is
    /// written flattened into a single string value.
    /// </summary>
    private void WritePropertyElement(XmlNode childFrame, IItemWriter stackFrameWriter)
    {
      stackFrameWriter.CreateProperty(childFrame.Name, childFrame.InnerText);
    }

    #endregion

    protected override ResourceManager ResourceManager => Properties.StackTrace.ResourceManager;
  }
}
