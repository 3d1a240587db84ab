/*
 * An exception that carries an unmanaged Error pointer and also follows the dispose pattern. Each
 * constructor sets that pointer to null, and Dispose() runs zm through Dispose(true).
 */
using System;
using System.Runtime.Serialization;
using FlyCapture2;

namespace FlyCapture2Managed
{
    public partial class FC2Exception : Exception, IDisposable
    {
        /// <summary>
        /// Raw unmanaged pointer, so it can only be touched in unsafe code; readers must allow for
        /// null.
        /// </summary>
        private unsafe Error* m_pError;

        protected unsafe FC2Exception(
            SerializationInfo serializationInfo,
            StreamingContext context)
            : base(serializationInfo, context)
        {
            m_pError = null;
        } 

        public unsafe FC2Exception(
            String @string, 
            Exception exception) : base(@string, exception) 
        {
            m_pError = null;
        }

        public unsafe FC2Exception(String @string) : base(@string)
        {
            m_pError = null;
        }

        public unsafe FC2Exception()
        {
            m_pError = null;
        }

        protected virtual void Dispose(bool t)
        {
            // Only a true argument does any work; a false call does nothing.
            if (t)
            {
                zm();            
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to finalize this object, since disposal has already run.
            GC.SuppressFinalize(this);
        }
    }
}
