namespace Siemens.Automation.Utilities.DynamicConfiguration
{
    using System;
    using Siemens.Automation.ComponentContracts;

    /// <summary>
    /// Instances of this class will be returned by the Change methode of IDynamicConfiguration and provide the way to designate the ending of the
    /// area, whithin which the dynamic changes are in effect.
    /// </summary>
    [PublicUse]
    public class DisposeObject : IDisposable
    {
        private Configuration m_DynamicConfiguration;

        internal DisposeObject(Configuration instance)
        {
            this.m_DynamicConfiguration = instance;
        }

        /// <summary>
        /// When the Dispose()-method is called (usually implicitly via using-keyword), the change-set lock created by IDynamicConfiguration.Change 
        /// will end thus ending the effect of the change set.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Nulling the reference makes repeated Dispose calls release the lock only once. A later
        /// call then cannot clear a change set activated afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.m_DynamicConfiguration?.RemoveLock();
                this.m_DynamicConfiguration = null;
            }
        }
    }
}
