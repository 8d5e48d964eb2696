///////////////////////////////////////////////////////////////////////////////////////
//
// PURPOSE: This class is only a place to store the app version so that it can be
//          used accross all app plugin assemblies.  Internal.
//
///////////////////////////////////////////////////////////////////////////////////////
using System;

namespace Agilent.BasebandStudio.N5103
{
    ///<summary> Version class - only a place to store the app version so that it can be
	///used accross all HomeBTS app plugin assemblies.  No public.</summary> 
    class AppVersion
    {
        /// <summary>
        /// Being a const, this string is copied into each assembly that reads it when that assembly
        /// is compiled, so a change here reaches an assembly only once it is rebuilt.
        /// </summary>
        public const string Version = "1.3.6.0";
    }
}
