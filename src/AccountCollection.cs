/*
 * Loads the suspended Accounts into a list in key order, optionally only those suspended by one
 * employee, and enumerates them. The query, connection and row mapping are Account's, so the rows
 * match Account.LoadByKey. The list is the only state, and it is enumerated directly after a load.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

using Npgsql;

using Welririx.Core;

namespace Welririx.Billing
{
    /// <summary>
    /// A Billing component that loads a collection of Accounts.
    /// </summary>
    public class AccountCollection : IAccountCollection
    {
        #region Fields
        private readonly List<IAccount> m_accounts = new List<IAccount>();
        #endregion Fields
        #region Methods
        /// <inheritdoc/>
        public Result LoadSuspendedAccounts(string p_employeeId)
        {
            Result result = Result.Success;
            string sql = Account.m_SELECTSql + "WHERE a.IsSuspended";

            // The empty string loads every suspender's accounts; an ID such as E1 adds a filter on
            // SuspendBy.
            if(p_employeeId != NullDefault.StringDefault)
            {
                sql += " AND a.SuspendBy = @employeeId";
            }
            // Clearing first makes each call replace the list. If an exception hits mid-read, the
            // rows read before it stay in the list.
            m_accounts.Clear();

            try
            {
                using(NpgsqlConnection connection = Account.OpenConnection())
                using(NpgsqlCommand command = new NpgsqlCommand(sql + " ORDER BY a.AccountKey", connection))
                {
                    command.Parameters.AddWithValue("employeeId", p_employeeId);
                    using(NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        while(reader.Read())
                        {
                            // Each row needs its own Account, since Fill overwrites every field of
                            // the one it is given.
                            Account account = new Account();
                            account.Fill(reader);
                            m_accounts.Add(account);
                        }
                    }
                }
            }
            catch(DbException e)
            {
                // Failures reuse Account's FAILEDLoad code.
                result = new Result(this, Account.ResultCodesAccount.FAILEDLoad, ResultSeverity.Error,
                    "Account load FAILED in LoadSuspendedAccounts: " + e.Message);
            }

            return result;
        }
        /// <summary>
        /// Enumerates the loaded Accounts.
        /// </summary>
        public IEnumerator<IAccount> GetEnumerator()
        {
            // This enumerates the live list, so reloading during an enumeration makes List throw
            // InvalidOperationException.
            return m_accounts.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion Methods
    }
}
