/*
 * Exception that carries only a message and adds no data of its own.
 */
using System;

namespace Sismologia.Forms.Interfaces
{
    public class NativeLocationServicesException : Exception
    {
        public NativeLocationServicesException(string msg) : base(msg)
        {
        }
    }
}
