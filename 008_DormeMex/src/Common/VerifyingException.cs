/*
 * Signals that UI verification failed, optionally carrying the Control involved, which the
 * read-only Control property exposes; workspace saving catches it and shows only its message.
 */
using System;
using System.Windows.Forms;
using System;
using System.Runtime.Serialization;

namespace DormeMex.Common
{
    [Serializable]
    public class VerifyingException : ApplicationException
    {
        private readonly Control control;

        public VerifyingException(string message, Control _control) : base(message)
        {
            control = _control;
        }

        /// <summary>
        /// Without a control argument, Control stays null.
        /// </summary>
        public VerifyingException(string message) : base(message)
        {
        }

        public VerifyingException(string message, Exception inner)
            : base(message, inner)
        { 
        }
        
        /// <summary>
        /// Serialization constructor for the [Serializable] attribute; only base exception data is
        /// restored, so the control field stays null afterwards.
        /// </summary>
        protected VerifyingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public Control Control
        {
            get { return control; }
        }
    }
}
