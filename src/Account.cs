/*
 * Maps one row of the PostgreSQL Account table to an IAccount, with the suspender's full name
 * joined in from Employee. The connection string comes from the configured Billing entry. The
 * empty string and DateTime.MinValue stand for NULL: Fill turns NULL columns into them, and Update
 * turns them back into NULL. A DbException becomes an Error Result instead of propagating.
 * AccountCollection reuses the query, OpenConnection and Fill.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;

using Npgsql;

using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Billing
{
    /// <summary>
    /// A Billing component that loads a customer Account by its key and saves it back.
    /// </summary>
    public class Account : IAccount
    {
        #region Constant
        /// <summary>
        /// The connectionStrings entry of the Billing database, in the host's App.config.
        /// </summary>
        private const string m_CONNECTIONSTRINGName = "Billing";
        /// <summary>
        /// The query of the Accounts with their suspenders' full names; callers add the WHERE.
        /// </summary>
        internal const string m_SELECTSql = "SELECT a.AccountKey, a.Number, a.IsSuspended, " +
            "a.SuspendDateTime, a.SuspendBy, e.FullName FROM Account a " +
            "LEFT JOIN Employee e ON e.EmployeeID = a.SuspendBy ";
        #endregion Constant
        #region Constructors
        /// <summary>
        /// Constructs an empty Account.
        /// </summary>
        public Account()
        {
            // Clearing gives a new Account key 0, empty text, no suspension and an empty
            // suspender.
            Clear();
        }
        #endregion Constructors
        #region Properties
        /// <inheritdoc/>
        public int AccountKey { get; set; }
        /// <inheritdoc/>
        public string Number { get; private set; }
        /// <inheritdoc/>
        public bool IsSuspended { get; set; }
        /// <inheritdoc/>
        public DateTime SuspendDateTime { get; set; }
        /// <inheritdoc/>
        public Employee SuspendBy { get; } = new Employee();
        #endregion Properties
        #region Methods
        /// <inheritdoc/>
        public Result Clear()
        {
            AccountKey = 0;
            Number = NullDefault.StringDefault;
            IsSuspended = false;
            SuspendDateTime = NullDefault.DateTimeDefault;

            // The Result is the suspender's, since clearing it also resets its ID and full name.
            return SuspendBy.Clear();
        }
        /// <inheritdoc/>
        public Result LoadByKey()
        {
            // The result starts as NoDataFound and is replaced only when a row is read.
            // NoDataFound still counts as IsSuccess, so callers must check IsNoDataFound, and the
            // fields then keep their previous values.
            Result result = new Result(this, ResultCodesAccount.NOTFOUNDAccount,
                ResultSeverity.NoDataFound, "Account " + AccountKey + " NOT FOUND in LoadByKey.");

            try
            {
                // The query ends in a space, so the WHERE clause can be appended directly.
                using(NpgsqlConnection connection = OpenConnection())
                using(NpgsqlCommand command = new NpgsqlCommand(m_SELECTSql +
                    "WHERE a.AccountKey = @accountKey", connection))
                {
                    command.Parameters.AddWithValue("accountKey", AccountKey);
                    using(NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        // AccountKey is matched by equality, so at most one row is read.
                        if(reader.Read())
                        {
                            // Fill overwrites every field, AccountKey included, from the row.
                            Fill(reader);
                            result = Result.Success;
                        }
                    }
                }
            }
            catch(DbException e)
            {
                // Only DbException is caught, and NpgsqlException derives from it. Other
                // exceptions, such as one from a missing connection string, propagate.
                result = new Result(this, ResultCodesAccount.FAILEDLoad, ResultSeverity.Error,
                    "Account load FAILED in LoadByKey: " + e.Message);
            }

            return result;
        }
        /// <inheritdoc/>
        public Result Update()
        {
            // ExecuteNonQuery's row count is not read, so a key matching no row still returns
            // Success.
            Result result = Result.Success;

            try
            {
                using(NpgsqlConnection connection = OpenConnection())
                using(NpgsqlCommand command = new NpgsqlCommand("UPDATE Account SET " +
                    "Number = @number, IsSuspended = @isSuspended, SuspendDateTime = " +
                    "@suspendDateTime, SuspendBy = @suspendBy WHERE AccountKey = @accountKey",
                    connection))
                {
                    // An empty Number is stored as NULL, which Fill turns back into the empty
                    // string.
                    command.Parameters.AddWithValue("number", ValueOrNull(Number, NullDefault.StringDefault));
                    command.Parameters.AddWithValue("isSuspended", IsSuspended);
                    // DateTime.MinValue is written as NULL, the reverse of Fill's mapping.
                    command.Parameters.AddWithValue("suspendDateTime",
                        ValueOrNull(SuspendDateTime, NullDefault.DateTimeDefault));
                    // Only the suspender's ID is saved; the full name comes from the Employee join
                    // on load.
                    command.Parameters.AddWithValue("suspendBy",
                        ValueOrNull(SuspendBy.EmployeeID, NullDefault.StringDefault));
                    // AccountKey is used only in WHERE, so this method never changes a key.
                    command.Parameters.AddWithValue("accountKey", AccountKey);
                    command.ExecuteNonQuery();
                }
            }
            catch(DbException e)
            {
                result = new Result(this, ResultCodesAccount.FAILEDUpdate, ResultSeverity.Error,
                    "Account update FAILED in Update: " + e.Message);
            }

            return result;
        }
        /// <summary>
        /// Opens a connection to the Billing database.
        /// </summary>
        internal static NpgsqlConnection OpenConnection()
        {
            // When no Billing entry is configured, ConnectionStrings returns null and this line
            // throws NullReferenceException.
            NpgsqlConnection connection = new NpgsqlConnection(
                ConfigurationManager.ConnectionStrings[m_CONNECTIONSTRINGName].ConnectionString);
            // The connection is returned open, and each caller disposes it with using.
            connection.Open();

            return connection;
        }
        /// <summary>
        /// Sets the fields from a row of m_SELECTSql; NULLs give the defaults.
        /// </summary>
        internal void Fill(IDataRecord p_record)
        {
            // Ordinals follow m_SELECTSql: 0 key, 1 number, 2 suspended flag, 3 suspend time, 4
            // suspender ID, 5 full name. The key and the flag are read with no NULL check.
            AccountKey = p_record.GetInt32(0);
            Number = p_record.IsDBNull(1) ? NullDefault.StringDefault : p_record.GetString(1);
            IsSuspended = p_record.GetBoolean(2);
            SuspendDateTime = p_record.IsDBNull(3) ? NullDefault.DateTimeDefault : p_record.GetDateTime(3);
            SuspendBy.EmployeeID = p_record.IsDBNull(4) ? NullDefault.StringDefault : p_record.GetString(4);
            // The LEFT JOIN gives NULL here when no one suspended the account or no employee
            // matches, and that NULL becomes the empty string.
            SuspendBy.Contact.Identity.FullName = p_record.IsDBNull(5) ? NullDefault.StringDefault : p_record.GetString(5);
        }
        private static object ValueOrNull(object p_value, object p_default)
        {
            // Equals compares values, so ValueOrNull(DateTime.MinValue, DateTimeDefault) gives
            // DBNull.Value, while ValueOrNull("A1", "") gives "A1".
            return p_value.Equals(p_default) ? DBNull.Value : p_value;
        }
        #endregion Methods
        #region ResultCodes
        /// <summary>
        /// Contains result codes that are exposed by the Account and AccountCollection.
        /// </summary>
        public struct ResultCodesAccount
        {
            /// <summary>
            /// Failed to load.
            /// </summary>
            public const long FAILEDLoad = 1;
            /// <summary>
            /// Failed to save.
            /// </summary>
            public const long FAILEDUpdate = 2;
            /// <summary>
            /// No Account has the key.
            /// </summary>
            public const long NOTFOUNDAccount = 3;
        }
        #endregion ResultCodes
    }
}
