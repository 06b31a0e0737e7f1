namespace Siemens.Automation.Utilities
{
    /// <summary>
    /// Hands out a value on request.
    /// </summary>
    internal interface IValueProvider<out T>
    {
        T GetValue();
    }

    /// <summary>
    /// A value that can be read and replaced, for example the stream a package was opened on.
    /// </summary>
    internal interface IValueAdapter<T> : IValueProvider<T>
    {
        void SetValue(T value);
    }

    /// <summary>
    /// Holds one value.
    /// </summary>
    internal sealed class SimpleValueAdapter<T> : IValueAdapter<T>
    {
        private T m_Value;

        internal SimpleValueAdapter(T value)
        {
            m_Value = value;
        }

        public T GetValue()
        {
            return m_Value;
        }

        public void SetValue(T value)
        {
            m_Value = value;
        }
    }
}
