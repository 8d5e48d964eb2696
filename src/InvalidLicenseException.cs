/*
 * Application exception type that carries only a caller-supplied message text.
 */
using System;

namespace Agilent.BasebandStudio.N5103
{
    public class InvalidLicenseException : ApplicationException
    {
        public InvalidLicenseException(string message) : base(message) {}
    }
}
