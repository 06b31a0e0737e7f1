/*
 * Declares the exception types by which administration code tells apart why a server request or a
 * local step failed. None adds data beyond the message and inner exception, so a handler can only
 * decide by type. Each derives from AdministrationException, directly or, for
 * RollbackToLowerVersionException, through RollbackException, so one catch of
 * AdministrationException takes them all. Each class repeats [Serializable], because that
 * attribute is not inherited, and the four usual constructors, because C# constructors are not
 * inherited either.
 */
namespace Siemens.Automation.Multiuser.Administration
{
   using System;
   using System.Runtime.Serialization;

   /// <summary>
   /// The server failed to process a request.
   /// </summary>
   [Serializable]
   public class ServerFaultAdministrationException : AdministrationException
   {
      /// <summary>
      /// Leaves Message to the parameterless AdministrationException constructor; this class sets
      /// no text of its own.
      /// </summary>
      public ServerFaultAdministrationException()
      {
      }

      public ServerFaultAdministrationException(string message)
         : base(message)
      {
      }

      /// <summary>
      /// Keeps the original failure in InnerException, so its type and stack trace stay readable
      /// after it has been wrapped in this type.
      /// </summary>
      public ServerFaultAdministrationException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      /// <summary>
      /// Used when the exception is deserialized through ISerializable; without it, deserializing
      /// this [Serializable] type fails with SerializationException. A field added here would also
      /// need GetObjectData overridden and its value read back in this constructor.
      /// </summary>
      protected ServerFaultAdministrationException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// The server is too busy to take the request.
   /// </summary>
   [Serializable]
   public class ServerTooBusyAdministrationException : AdministrationException
   {
      /// <summary>
      /// The type alone separates a busy server from ServerFaultAdministrationException; neither
      /// derives from the other, so a catch of one lets the other pass.
      /// </summary>
      public ServerTooBusyAdministrationException()
      {
      }

      public ServerTooBusyAdministrationException(string message)
         : base(message)
      {
      }

      public ServerTooBusyAdministrationException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      /// <summary>
      /// Protected, so only the serializer and derived types reach it; a public one would add
      /// nothing to deserialization.
      /// </summary>
      protected ServerTooBusyAdministrationException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// The project is in use and cannot be changed now.
   /// </summary>
   [Serializable]
   public class ProjectInUseAdministrationException : AdministrationException
   {
      public ProjectInUseAdministrationException()
      {
      }

      /// <summary>
      /// The text goes up unchanged through AdministrationException and becomes Message; this class
      /// neither checks nor replaces it.
      /// </summary>
      public ProjectInUseAdministrationException(string message)
         : base(message)
      {
      }

      public ProjectInUseAdministrationException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      protected ProjectInUseAdministrationException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// The operation needs the project lock, which the caller does not hold.
   /// </summary>
   [Serializable]
   public class ProjectLockRequiredAdministrationException : AdministrationException
   {
      public ProjectLockRequiredAdministrationException()
      {
      }

      /// <summary>
      /// Kept apart from ProjectLockedAdministrationException and ProjectLockAcquisitionException:
      /// none of the three derives from another, so each needs its own catch clause or a catch of
      /// AdministrationException.
      /// </summary>
      public ProjectLockRequiredAdministrationException(string message)
         : base(message)
      {
      }

      public ProjectLockRequiredAdministrationException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      protected ProjectLockRequiredAdministrationException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// The project does not exist on the server.
   /// </summary>
   [Serializable]
   public class ProjectNotFoundAdministrationException : AdministrationException
   {
      public ProjectNotFoundAdministrationException()
      {
      }

      public ProjectNotFoundAdministrationException(string message)
         : base(message)
      {
      }

      /// <summary>
      /// With an inner exception, both the text given here and the cause's own message stay
      /// available, through Message and InnerException.Message.
      /// </summary>
      public ProjectNotFoundAdministrationException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      protected ProjectNotFoundAdministrationException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// The project is locked by a session, so the operation is refused.
   /// </summary>
   [Serializable]
   public class ProjectLockedAdministrationException : AdministrationException
   {
      public ProjectLockedAdministrationException()
      {
      }

      /// <summary>
      /// The message is what a handler can show; the type itself tells it the project is locked by
      /// a session, unlike ProjectLockRequiredAdministrationException, where the caller lacks the
      /// lock.
      /// </summary>
      public ProjectLockedAdministrationException(string message)
         : base(message)
      {
      }

      public ProjectLockedAdministrationException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      protected ProjectLockedAdministrationException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// The secure connection to the server could not be set up.
   /// </summary>
   [Serializable]
   public class SecurityNegotiationFailedAdministrationException : AdministrationException
   {
      public SecurityNegotiationFailedAdministrationException()
      {
      }

      public SecurityNegotiationFailedAdministrationException(string message)
         : base(message)
      {
      }

      /// <summary>
      /// An inner exception passed here holds the error that stopped the secure connection, which
      /// the message text alone does not carry.
      /// </summary>
      public SecurityNegotiationFailedAdministrationException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      protected SecurityNegotiationFailedAdministrationException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// The user name is unknown or not valid.
   /// </summary>
   [Serializable]
   public class InvalidUserAdministrationException : AdministrationException
   {
      public InvalidUserAdministrationException()
      {
      }

      /// <summary>
      /// A handler receives no user name as data, since the class has no field for it; any name has
      /// to be part of the message.
      /// </summary>
      public InvalidUserAdministrationException(string message)
         : base(message)
      {
      }

      public InvalidUserAdministrationException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      protected InvalidUserAdministrationException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// The server has reached a resource limit; another operation must end first.
   /// </summary>
   [Serializable]
   public class ResourceLimitReachedAdministrationException : AdministrationException
   {
      /// <summary>
      /// Used without arguments, the type only signals that a limit was reached; it does not say
      /// which limit.
      /// </summary>
      public ResourceLimitReachedAdministrationException()
      {
      }

      public ResourceLimitReachedAdministrationException(string message)
         : base(message)
      {
      }

      public ResourceLimitReachedAdministrationException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      protected ResourceLimitReachedAdministrationException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// The revision is in use and cannot be accessed now.
   /// </summary>
   [Serializable]
   public class RevisionAccessAdministrationException : AdministrationException
   {
      public RevisionAccessAdministrationException()
      {
      }

      /// <summary>
      /// Separate from RevisionUnavailableException: a revision that is in use and one that is
      /// unavailable raise unrelated types, so one catch does not take both.
      /// </summary>
      public RevisionAccessAdministrationException(string message)
         : base(message)
      {
      }

      public RevisionAccessAdministrationException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      protected RevisionAccessAdministrationException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// A path of the transfer is too long.
   /// </summary>
   [Serializable]
   public class TransferPathTooLongAdministrationException : AdministrationException
   {
      public TransferPathTooLongAdministrationException()
      {
      }

      public TransferPathTooLongAdministrationException(string message)
         : base(message)
      {
      }

      /// <summary>
      /// Wrapping a lower exception here lets a caller catch one administration type while the
      /// lower cause stays in InnerException.
      /// </summary>
      public TransferPathTooLongAdministrationException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      protected TransferPathTooLongAdministrationException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// The project history could not be written to its file.
   /// </summary>
   [Serializable]
   public class HistoryExportFailedAdministrationException : AdministrationException
   {
      public HistoryExportFailedAdministrationException()
      {
      }

      public HistoryExportFailedAdministrationException(string message)
         : base(message)
      {
      }

      public HistoryExportFailedAdministrationException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      /// <summary>
      /// Restores Message, InnerException and the other Exception state from info; the class has no
      /// state of its own to read.
      /// </summary>
      protected HistoryExportFailedAdministrationException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// The revision, or its data, is not available.
   /// </summary>
   [Serializable]
   public class RevisionUnavailableException : AdministrationException
   {
      public RevisionUnavailableException()
      {
      }

      /// <summary>
      /// Lacks the AdministrationException suffix of its neighbours in its name, yet it derives
      /// from that base and is caught with them.
      /// </summary>
      public RevisionUnavailableException(string message)
         : base(message)
      {
      }

      public RevisionUnavailableException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      protected RevisionUnavailableException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// The rollback failed; the inner exception tells why.
   /// </summary>
   [Serializable]
   public class RollbackException : AdministrationException
   {
      public RollbackException()
      {
      }

      public RollbackException(string message)
         : base(message)
      {
      }

      /// <summary>
      /// Keeps the reason for the failed rollback in InnerException, as the class summary
      /// describes.
      /// </summary>
      public RollbackException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      /// <summary>
      /// Protected so that RollbackToLowerVersionException's serialization constructor can chain to
      /// it; a private one would break that derived class.
      /// </summary>
      protected RollbackException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// The rollback target was saved by another project version than the latest revision.
   /// </summary>
   [Serializable]
   public class RollbackToLowerVersionException : RollbackException
   {
      /// <summary>
      /// A catch of this type must come before a catch of RollbackException in the same try
      /// statement, or the compiler rejects the later clause as unreachable.
      /// </summary>
      public RollbackToLowerVersionException()
      {
      }

      public RollbackToLowerVersionException(string message)
         : base(message)
      {
      }

      public RollbackToLowerVersionException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      /// <summary>
      /// Hands info up through RollbackException to AdministrationException, so each level restores
      /// the state it owns.
      /// </summary>
      protected RollbackToLowerVersionException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// Reading or writing the local file system failed.
   /// </summary>
   [Serializable]
   public class FileSystemException : AdministrationException
   {
      public FileSystemException()
      {
      }

      /// <summary>
      /// No relation to System.IO.IOException: an IOException is caught as this type only after
      /// being wrapped, for example with the inner-exception constructor.
      /// </summary>
      public FileSystemException(string message)
         : base(message)
      {
      }

      public FileSystemException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      protected FileSystemException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// The project lock could not be acquired.
   /// </summary>
   [Serializable]
   public class ProjectLockAcquisitionException : AdministrationException
   {
      public ProjectLockAcquisitionException()
      {
      }

      /// <summary>
      /// Reports that taking the lock failed; ProjectLockRequiredAdministrationException is a
      /// different type, for an operation attempted without the lock.
      /// </summary>
      public ProjectLockAcquisitionException(string message)
         : base(message)
      {
      }

      public ProjectLockAcquisitionException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      protected ProjectLockAcquisitionException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }

   /// <summary>
   /// The changes of an object come in an order that cannot happen, so they cannot be undone.
   /// </summary>
   [Serializable]
   public class InvalidChangeDataException : AdministrationException
   {
      public InvalidChangeDataException()
      {
      }

      public InvalidChangeDataException(string message)
         : base(message)
      {
      }

      public InvalidChangeDataException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      /// <summary>
      /// Like each serialization constructor in this group, it only forwards info and context; with
      /// no fields added, nothing more is restored.
      /// </summary>
      protected InvalidChangeDataException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }
   }
}
