using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security;

namespace Siemens.Automation.Multiuser.Communication.Utilities
{
    /// <summary>
    /// A local file system operation failed; the original exception is the inner exception.
    /// </summary>
    [Serializable]
    public class FileAccessException : Exception
    {
        public FileAccessException()
        {
        }

        public FileAccessException(string message)
            : base(message)
        {
        }

        public FileAccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected FileAccessException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Runs a local file system operation and reports each way it can fail (I/O, access rights,
    /// bad or too long paths) as one <see cref="FileAccessException"/> holding the original.
    /// </summary>
    public static class FileSystemExceptionHandler
    {
        public static void TryAction(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            TryFunction(() =>
            {
                action();
                return true;
            });
        }

        public static T TryFunction<T>(Func<T> function)
        {
            if (function == null)
            {
                throw new ArgumentNullException(nameof(function));
            }

            try
            {
                return function();
            }
            catch (IOException e)
            {
                throw new FileAccessException(e.Message, e);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new FileAccessException(e.Message, e);
            }
            catch (SecurityException e)
            {
                throw new FileAccessException(e.Message, e);
            }
            catch (NotSupportedException e)
            {
                throw new FileAccessException(e.Message, e);
            }
            catch (ArgumentException e)
            {
                throw new FileAccessException(e.Message, e);
            }
        }
    }
}
