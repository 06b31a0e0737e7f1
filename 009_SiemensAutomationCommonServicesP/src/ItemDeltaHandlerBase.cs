namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Base class helping with essential implementation of the <see cref="IItemDeltaHandler"/> functionality.
    /// </summary>
    [PublicImplements]
    public abstract class ItemDeltaHandlerBase
    {
        /// <summary>
        /// Creates the appropriate delete command.
        /// </summary>
        /// <param name="relativePath">Relative path.</param>
        /// <returns></returns>
        protected DiffCommand CreateDeleteCommand(string relativePath)
        {
            // The delete command gets a null first argument; only the relative path is passed.
            return new DeleteDiffCommand(null, relativePath);
        }

        /// <summary>
        /// Determines whether the specified other is <see cref="Fingerprint.None"/>.
        /// </summary>
        /// <param name="other">Other.</param>
        /// <returns>
        ///   <c>true</c> if the specified other is none; otherwise, <c>false</c>.
        /// </returns>
        protected bool IsNoneFingerprint(Fingerprint other)
        {
            // Uses static object.Equals, so a null fingerprint counts as not None instead of
            // throwing.
            return Equals(other, Fingerprint.None);
        }
    }
}
