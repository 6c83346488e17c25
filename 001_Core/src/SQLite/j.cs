/*
 * Declares bit-flag enums for table creation options and SQLite open modes, whose members combine
 * with bitwise OR.
 */
using System;
using System.ComponentModel;
using System.Runtime.ConstrainedExecution;

namespace SQLite
{
    [Flags]
    public enum CreateFlags
    {
        None           = 0,
        ImplicitPK     = 1,
        ImplicitIndex  = 2,
        /// <summary>
        /// Equals ImplicitPK | ImplicitIndex, since 1 | 2 = 3.
        /// </summary>
        AllImplicit    = 3,
        AutoIncPK      = 4
    }

    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly       = 1,
        ReadWrite      = 2,
        Create         = 4,
        NoMutex        = 32768,
        FullMutex      = 65536,
        SharedCache    = 131072,
        PrivateCache   = 262144,
        ProtectionComplete                      = 1048576,
        ProtectionCompleteUnlessOpen            = 2097152,
        /// <summary>
        /// Because 3145728 is 1048576 | 2097152, this value also reports HasFlag for both
        /// ProtectionComplete and ProtectionCompleteUnlessOpen.
        /// </summary>
        ProtectionCompleteUntilFirstUserAuthentication = 3145728,
        ProtectionNone = 4194304
    }
}
