/*
 * Drives the two suspended-account To Do List applets through the calls the To Do List form makes,
 * against the PostgreSQL database named by the "Billing" connection string. Before each test the
 * constructor resets the Account and Employee rows. Start then creates an applet, starts it for
 * employee E1 and fills the shared grid. Tests read the grid's rows through Keys, or select rows
 * and call the Unsuspend handler, which is found by its command text and invoked by reflection.
 * All tests share one database, so parallel runs are turned off.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;

using Npgsql;
using Xunit;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.Billing.Tests
{
    /// <summary>
    /// The To Do List jobs of both applets, run as the To Do List form runs them, against the
    /// billing database: E1 suspended accounts 1 (12-01 14:35) and 2 (12-03 09:10), E2 account
    /// 3 (12-02 16:20); account 4 is not suspended.
    /// </summary>
    public class ToDoListTests
    {
        /// <summary>
        /// Feeds the theories, so each unsuspend test runs once per applet type.
        /// </summary>
        public static IEnumerable<object[]> Applets = new[]
        {
            new object[] { typeof(SuspendedAccountListApplet) },
            new object[] { typeof(AllSuspendedAccountListApplet) }
        };

        /// <summary>
        /// The acting employee; the own-list applet shows only the accounts this ID suspended.
        /// </summary>
        private readonly IAccessUser m_user = new AccessUser("E1");
        /// <summary>
        /// xUnit builds a new class instance for each test, so the grid state never carries over
        /// between tests.
        /// </summary>
        private readonly Grid m_grid = new Grid();

        public ToDoListTests()
        {
            // Deletes accounts before employees and reinserts the same four accounts, so every
            // test starts from identical rows; account 4 has no suspension time or suspender.
            Execute("DELETE FROM Account; DELETE FROM Employee; " +
                "INSERT INTO Employee VALUES ('E1', 'Ann Archer'), ('E2', 'Bob Baker'); " +
                "INSERT INTO Account VALUES (1, '100-01', true, '2026-12-01 14:35', 'E1'), " +
                "(2, '100-02', true, '2026-12-03 09:10', 'E1'), (3, '100-03', true, '2026-12-02 16:20', 'E2'), " +
                "(4, '100-04', false, NULL, NULL)");
        }

        [Fact]
        public void OwnList_ShowsTheEmployeesSuspensions_NewestFirst_WithoutTime()
        {
            Start(typeof(SuspendedAccountListApplet));

            // Only E1's accounts appear, and account 2's later suspension sorts ahead of account
            // 1's.
            Assert.Equal(new[] { 2, 1 }, Keys());
            // The own list drops the time of day, so the 09:10 timestamp comes back as midnight.
            Assert.Equal(new DateTime(2026, 12, 3), m_grid.State.Rows[0].Cells["gcSuspendDate"].Value);
        }

        [Fact]
        public void AllList_ShowsEverySuspension_WithSuspenderAndTime()
        {
            Start(typeof(AllSuspendedAccountListApplet));

            // Newest first across both employees; account 4, not suspended, never appears.
            Assert.Equal(new[] { 2, 3, 1 }, Keys());
            Assert.Equal(new[] { "Ann Archer", "Bob Baker", "Ann Archer" },
                m_grid.State.Rows.Select(row => row.Cells["gcSuspendedBy"].Value));
            // Unlike the own list, this list keeps the time of day.
            Assert.Equal(new DateTime(2026, 12, 3, 9, 10, 0), m_grid.State.Rows[0].Cells["gcSuspendDate"].Value);
        }

        [Fact]
        public void Refresh_PicksUpAChangeInTheDatabase()
        {
            IToDoList applet = (IToDoList)Start(typeof(AllSuspendedAccountListApplet));
            // The update runs after the grid is filled, so the grid still shows account 3 until it
            // is refreshed.
            Execute("UPDATE Account SET IsSuspended = false WHERE AccountKey = 3");

            Assert.True(applet.OnValidate().IsSuccess);
            Assert.True(applet.UpdateToDoListGrid(m_grid.ID, m_grid.State, m_user, new StringDictionary()).IsSuccess);

            Assert.Equal(new[] { 2, 1 }, Keys());
        }

        [Theory, MemberData(nameof(Applets))]
        public void Unsuspend_ClearsTheSelectedAccounts_AndRefreshes(Type p_applet)
        {
            VisualApplet applet = Start(p_applet);

            Assert.True(Unsuspend(applet, m_grid.ID, 1, 2).IsSuccess);

            // Postgres renders booleans as t or f, and concat_ws skips nulls, so "1 f" means the
            // flag, time and suspender were all cleared, while account 3 is untouched.
            Assert.Equal("1 f|2 f|3 t 2026-12-02 16:20:00 E2|4 f", Query(
                "SELECT string_agg(concat_ws(' ', AccountKey, IsSuspended, SuspendDateTime, SuspendBy), '|' " +
                "ORDER BY AccountKey) FROM Account"));
            // After the refresh, the own list is empty and the all list keeps only account 3.
            Assert.Equal(p_applet == typeof(SuspendedAccountListApplet) ? new int[0] : new[] { 3 }, Keys());
        }

        [Theory, MemberData(nameof(Applets))]
        public void Unsuspend_LeavesSelectedAccountsNoLongerSuspendedOrGone(Type p_applet)
        {
            Execute("INSERT INTO Account VALUES (5, '100-05', true, '2026-11-30 08:00', 'E1')");
            VisualApplet applet = Start(p_applet);
            // Done after the grid is filled, so rows 1 and 2 stay selectable although one is gone
            // and one is already unsuspended.
            Execute("DELETE FROM Account WHERE AccountKey = 2; UPDATE Account SET IsSuspended = false WHERE AccountKey = 1");

            Assert.True(Unsuspend(applet, m_grid.ID, 2, 1, 5).IsSuccess);

            // Account 1 keeps suspender E1, so the handler left the already-unsuspended row alone;
            // account 5 is cleared and the call still succeeds.
            Assert.Equal("1 f E1|5 f", Query("SELECT string_agg(concat_ws(' ', AccountKey, IsSuspended, SuspendBy), '|' " +
                "ORDER BY AccountKey) FROM Account WHERE AccountKey IN (1, 5)"));
        }

        [Theory, MemberData(nameof(Applets))]
        public void Unsuspend_WithoutSelectionOrGridState_ChangesNothing(Type p_applet)
        {
            VisualApplet applet = Start(p_applet);

            // With no keys, no row is selected: the call succeeds but only sets a message.
            Assert.True(Unsuspend(applet, m_grid.ID).IsSuccess);
            Assert.Equal("Select the accounts to unsuspend.", applet.MessageBoxText);

            Result result = Unsuspend(applet, "");
            Assert.Equal(ResultSeverity.Error, result.Severity);
            Assert.Equal(SuspendedAccountListApplet.ResultCodesApplet.FAILEDOperation, result.ReasonCode);

            result = Unsuspend(applet, "grdOther");
            Assert.Equal(ResultSeverity.Error, result.Severity);
            Assert.Equal(SuspendedAccountListApplet.ResultCodesApplet.NOTFOUNDControl, result.ReasonCode);

            // None of the three calls unsuspended anything.
            Assert.Equal("3", Query("SELECT count(*) FROM Account WHERE IsSuspended"));
        }

        [Fact]
        public void LoadByKey_OfAMissingKey_IsNoDataFound()
        {
            Account account = new Account();
            account.AccountKey = 99;

            // A key with no row still succeeds but is flagged as no data found.
            Result result = account.LoadByKey();

            Assert.True(result.IsSuccess);
            Assert.True(result.IsNoDataFound);
        }

        private VisualApplet Start(Type p_applet)
        {
            VisualApplet applet = (VisualApplet)Activator.CreateInstance(p_applet);
            Assert.True(applet.Start(m_user).IsSuccess);
            // Sets the grid ID, key column and state that Unsuspend and Keys rely on.
            Assert.True(((IToDoList)applet).InitializeToDoListGrid(m_grid, m_user, new StringDictionary()).IsSuccess);

            return applet;
        }
        /// <summary>
        /// Selects the rows of the keys, posts the grid state and calls the Unsuspend command's
        /// handler with a grid ID, as the form's action button does.
        /// </summary>
        private Result Unsuspend(VisualApplet p_applet, string p_gridId, params int[] p_keys)
        {
            foreach(GridState.GridRow row in m_grid.State.Rows)
            {
                // Every row is assigned, which clears selections from an earlier call; the key
                // cell must hold an int.
                row.Selected = p_keys.Contains((int)row.Cells[m_grid.KeyColumn].Value);
            }
            // The handler reads the grid state from ControlValues under the name the form posts it
            // with.
            p_applet.ControlValues["ctl00$" + m_grid.ID + "$State"] = m_grid.State;
            MenuCommandCollection commands = new MenuCommandCollection();
            ((IToDoList)p_applet).PopulateToDoListActionCommands(commands);
            // Single throws unless exactly one command is titled Unsuspend.
            string handler = commands.Single(command => command.Text == "Unsuspend").Handler;

            // The handler must be a public instance method taking the grid ID string and returning
            // Result.
            return (Result)p_applet.GetType().GetMethod(handler).Invoke(p_applet, new object[] { p_gridId });
        }
        private int[] Keys()
        {
            return m_grid.State.Rows.Select(row => (int)row.Cells["gcAccountKey"].Value).ToArray();
        }
        private static void Execute(string p_sql)
        {
            // Discards the result; statements with no rows give an empty string.
            Query(p_sql);
        }
        private static string Query(string p_sql)
        {
            using(NpgsqlConnection connection = new NpgsqlConnection(
                ConfigurationManager.ConnectionStrings["Billing"].ConnectionString))
            using(NpgsqlCommand command = new NpgsqlCommand(p_sql, connection))
            {
                connection.Open();
                // ExecuteScalar returns the first column of the first row; Convert.ToString turns
                // null or DBNull into an empty string.
                return Convert.ToString(command.ExecuteScalar());
            }
        }
    }
}
