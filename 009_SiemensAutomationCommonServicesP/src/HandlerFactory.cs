using Ninject;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    class HandlerFactory
    {
        private readonly IKernel m_Kernel;
        private readonly DefaultDeltaHandler m_DefaultHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="HandlerFactory"/> class.
        /// </summary>
        /// <param name="kernel"></param>
        public HandlerFactory(IKernel kernel)
        {
            // The default handler is resolved once, so GetDeltaHandler can fall back to it for any
            // key the kernel cannot resolve.
            m_DefaultHandler = kernel.Get<DefaultDeltaHandler>();
            m_Kernel = kernel;
        }

        /// <summary>
        /// Gets the delta handler based on specified type key.
        /// </summary>
        /// <param name="typeKey">Type key (for delta handler).</param>
        /// <returns></returns>
        public IItemDeltaHandler GetDeltaHandler(string typeKey) 
        {
            var handler = m_Kernel.TryGet<IItemDeltaHandler>(typeKey);
            return handler ?? m_DefaultHandler;
        }
    }
}
