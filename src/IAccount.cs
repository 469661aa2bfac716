using System;

using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Billing
{
    /// <summary>
    /// A customer Account, loaded by its key and saved back.
    /// </summary>
    public interface IAccount
    {
        /// <summary>
        /// The Account's key, set before LoadByKey.
        /// </summary>
        int AccountKey { get; set; }
        /// <summary>
        /// The customer account number.
        /// </summary>
        string Number { get; }
        /// <summary>
        /// True while the Account is suspended.
        /// </summary>
        bool IsSuspended { get; set; }
        /// <summary>
        /// When the Account was suspended; NullDefault.DateTimeDefault when it is not.
        /// </summary>
        DateTime SuspendDateTime { get; set; }
        /// <summary>
        /// The employee who suspended the Account.
        /// </summary>
        Employee SuspendBy { get; }
        /// <summary>
        /// Sets every field back to its default.
        /// </summary>
        Result Clear();
        /// <summary>
        /// Loads the Account of AccountKey; a key that isn't there gives a success Result whose
        /// IsNoDataFound is true.
        /// </summary>
        Result LoadByKey();
        /// <summary>
        /// Saves the Account.
        /// </summary>
        Result Update();
    }
}
