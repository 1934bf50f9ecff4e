/*
 * Defines an application exception type with the usual three constructors: no arguments, a
 * message, or a message with an inner exception.
 */
using System;

namespace ExpressionParser
{
    #region RPN_Exception
    public class RPN_Exception : System.ApplicationException
    {
        public RPN_Exception()
        {
        }

        public RPN_Exception(string szMessage) : base(szMessage)
        {
        }

        public RPN_Exception(string szMessage, Exception innerException) : base(szMessage, innerException)
        {
        }
    }

    #endregion

}
