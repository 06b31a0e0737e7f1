using Siemens.Automation.Multiuser.Communication;

namespace Siemens.Automation.Multiuser.Administration.UI.ViewModel
{
    /// <summary>
    /// Allows trakcing of calls to the multiser communication framework from other layers.
    /// </summary>
    public interface IServerCallTracker
    {
        /// <summary>
        /// Notifies the <see cref="IServerCallTracker"/> instance of an initiated call to the multiuser communication framework.
        /// </summary>
        /// <param name="adress">Address of the server the call is sent to.</param>
        void Increment(ServerAddress adress);

        /// <summary>
        /// Notifies the <see cref="IServerCallTracker"/> instance that a call to the multiser communication framework has been finished.
        /// </summary>
        /// <param name="address">Address of the server the call was sent to.</param>
        void Decrement(ServerAddress address);
    }
}
