/*
 * Attribute that gives a class the short string key Serializer writes ahead of its objects,
 * checked to be 3 to 16 characters long whenever it is set.
 */
using System;

using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.CommonServices.ProjectDelta
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    [InternalUse]
    public sealed class TypeKeyAttribute : Attribute
    {
        private string m_TypeKey;

        private const int s_MinLength = 3;
        private const int s_MaxLength = 16;

        public TypeKeyAttribute(string typeKey)
        {
            this.TypeKey = typeKey;
        }

        public string TypeKey
        {
            get => this.m_TypeKey;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                // Length counts UTF-16 chars: 'abc' passes, while 'ab' or a 17-char key throws.
                if (value.Length < s_MinLength || value.Length > s_MaxLength)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), $"Argument value '{value}' is invalid. String length must be between {s_MinLength} and {s_MaxLength}");
                }

                this.m_TypeKey = value;
            }
        }
    }
}
