/*
 * Base for factories that build objects from a Ninject kernel: the constructor rejects a null
 * kernel with ArgumentNullException, and subclasses reach it only through the protected Kernel
 * property.
 */
using System;
using Ninject;

namespace Siemens.Automation.Diagnostics.Report.Viewer.DI
{
    public class AbstractFactory
    {
        private readonly IKernel m_Kernel;

        protected IKernel Kernel
        {
            get
            {
                return m_Kernel;
            }
        }

        public AbstractFactory(IKernel kernel)
        {
            if (kernel == null)
            {
                throw new ArgumentNullException("kernel");
            }

            m_Kernel = kernel;
        }
    }
}
