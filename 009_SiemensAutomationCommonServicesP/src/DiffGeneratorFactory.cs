using Ninject;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    /// <summary>
    /// Diff generator factory.
    /// </summary>
    [InternalUse]
    public class DiffGeneratorFactory
    {
        private readonly IKernel m_Kernel;
        private readonly IDiffGenerator m_DefaultGenerator;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiffGeneratorFactory"/> class.
        /// </summary>
        /// <param name="kernel"></param>
        public DiffGeneratorFactory(IKernel kernel)
        {
            // The default generator is resolved once, up front, so every lookup after this has a
            // fallback.
            m_DefaultGenerator = kernel.Get<DefaultFileDiffGenerator>();
            m_Kernel = kernel;
        }

        /// <summary>
        /// Gets the diff generator based on specified type key.
        /// </summary>
        /// <param name="typeKey">Type key (for diff generator).</param>
        /// <returns></returns>
        public IDiffGenerator GetDiffGenerator(string typeKey)
        {
            // An unknown or unbound key does not throw; it yields the default generator.
            var generator = m_Kernel.TryGet<IDiffGenerator>(typeKey);
            return generator ?? m_DefaultGenerator;
        }
    }
}
