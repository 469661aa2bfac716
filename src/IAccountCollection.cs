using System.Collections.Generic;

using Welririx.Core;

namespace Welririx.Billing
{
    /// <summary>
    /// A collection of Accounts.
    /// </summary>
    public interface IAccountCollection : IEnumerable<IAccount>
    {
        /// <summary>
        /// Loads the suspended Accounts, each with its suspender's full name.
        /// </summary>
        /// <param name="p_employeeId">
        /// The ID of the employee whose suspensions are loaded; NullDefault.StringDefault loads
        /// them all.
        /// </param>
        Result LoadSuspendedAccounts(string p_employeeId);
    }
}
