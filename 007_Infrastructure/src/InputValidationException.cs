/*
 * Exception type that carries only a message, passed unchanged to the base Exception.
 */
using System;

namespace Infrastructure
{
    /// <summary>
    /// 输入验证不通过
    /// </summary>
    public class InputValidationException : Exception
    {
        public InputValidationException(string message)
            : base(message)
        {
        }
    }
}
