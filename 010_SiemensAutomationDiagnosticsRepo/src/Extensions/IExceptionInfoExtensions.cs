using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Diagnostics.Report.Transform.Model;

namespace Siemens.Automation.Diagnostics.Report.Viewer.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="IExceptionInfo"/> type.
    /// </summary>
    public static class IExceptionInfoExtensions
    {
        /// <summary>
        /// Flattens the specified exception info hierarchy into a flat list.
        /// </summary>
        /// <param name="exceptionInfo"><see cref="IExceptionInfo"/> to flatten.</param>
        /// <returns><see cref="IEnumerable&lt;IExceptionInfo&gt;"/> based upon the specified hierarchy.</returns>
        public static IEnumerable<IExceptionInfo> Flatten(this IExceptionInfo exceptionInfo)
        {
            // Null input yields an empty sequence instead of throwing.
            if (exceptionInfo == null)
            {
                return Enumerable.Empty<IExceptionInfo>();
            }

            // Elements are added at the front, so the innermost exception comes first and the
            // outermost last.
            LinkedList<IExceptionInfo> flattenedList = new LinkedList<IExceptionInfo>();

            for (IExceptionInfo exception = exceptionInfo; exception != null; exception = exception.InnerException)
            {
                flattenedList.AddFirst(exception);
            }

            return flattenedList;
        }
    }
}
