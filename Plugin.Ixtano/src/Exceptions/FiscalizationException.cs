/*
 * Defines an exception type that carries no message, inner exception or extra data of its own.
 */
using System;

namespace Plugin.Ixtano.App.Exceptions
{
    public class FiscalizationException : Exception
    {
        public FiscalizationException()
        { }
    }
}
