using System;
using System.Collections.Specialized;
using System.Data;
using System.Web.UI.WebControls;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
    /// <summary>
    /// An Applet that displays the Accounts suspended by the current user.
    /// </summary>
    /// <summary xmlns="">
    /// This Applet show the Accounts suspended by the current user.
    /// </summary>
    public class SuspendedAccountListApplet : VisualApplet, IToDoList
    {
        #region Constant
        /// <summary>
        /// The moniker used to instantiate an AccountCollection component.
        /// </summary>
        private const string m_SUSPENDEDACCOUNTSMoniker = "Welririx.Billing.AccountCollection";
        #endregion Constant
        #region Constructors
        /// <summary>
        /// Constructs a SuspendedAccountListApplet instance.
        /// </summary>
        /// <summary xmlns="">
        /// This constructor does nothing more than call the base (VisualApplet)
        /// constructor.
        /// </summary>
        public SuspendedAccountListApplet()
        { }
        #endregion Constructors
        #region Applet Methods
        /// <summary>
        /// A virtual method that gives Applets a chance to set their state
        /// related instance fields to default values discretely, without
        /// resorting to a potentially expensive reload of these values from
        /// the database or other persistent source.
        /// </summary>
        /// <returns>
        /// A Result object whose Severity and ReasonText properties describe
        /// the success or failure of the setting of default values.
        /// </returns>
        /// <remarks>
        /// This method is overridden here, in turn, for the express purpose of
        /// overriding Applets and their descendants, to describe the defaults
        /// occur without executing a reload, and is intended to be called by
        /// the Applet's framework immediately after the Applet has its instance
        /// reference set.  Call the base class implementation in the override
        /// before or after setting field values to be sure they don't get
        /// overwritten as the base class implementation is where the property
        /// CurrentUser is set.
        /// </remarks>
        protected override Result SetDefaultValues()
        {
            // The base call is required, because the base sets CurrentUser, and
            // GetSuspendedAccounts reads CurrentUser.Employee.EmployeeID from it.
            Result result = Result.Success;

            result += base.SetDefaultValues();

            return result;
        }
        /// <summary>
        /// A method used to clean up Applet state settings before entry is made
        /// into InitialLoad.
        /// </summary>
        /// <remarks>
        /// This method is overridden here, in turn, for the express purpose of
        /// overriding Applets and their descendents to remove any state related
        /// information that would need to be refreshed for a trip to this Applet.
        /// </remarks>
        protected override void CleanUpStateSettings()
        {
            // Only the base cleanup runs, since this applet keeps no state of its own.
            base.CleanUpStateSettings();
        }
        /// <summary>
        /// A Method that allows derived Applets to overload and add their own
        /// Initialization code.
        /// </summary>
        /// <returns>
        /// A Result object whose Severity and ReasonText properties that the
        /// derived Applet's Initialization code has completed successfully or
        /// failed.
        /// </returns>
        /// <remarks>
        /// The default implementation attempts to Initialize the Applet's View
        /// property using the Applet's InitView method.  On failure, this method
        /// returns the failure Result from the InitView method.  On success, this
        /// method returns the success Result from the base class implementation,
        /// the success or failure Result from the component Initialization code
        /// and the success or failure Result from the InitView method.
        /// </remarks>
        public override Result InitView()
        {
            // This returns success without calling the base InitView. The grid setup happens in
            // InitializeToDoListGrid.
            Result result = Result.Success;

            return result;
        }
        /// <summary>
        /// A virtual method that makes required method calls to initialize the
        /// state of an Applet instance.
        /// </summary>
        /// <returns>
        /// A Result object whose Severity property describes the success or
        /// failure of the InitialLoad operation.
        /// </returns>
        /// <remarks>
        /// This method is overridden here, in turn, for the express purpose of
        /// overriding Applets and their descendents to refresh any state related
        /// information returning to this Applet.
        /// If overriding this method, the base implementation of the method
        /// should also be called as shown here to ensure intended outcome.
        /// </remarks>
        protected override Result InitialLoad()
        {
            // The base InitialLoad must still be called. This applet adds no state of its own.
            Result result = Result.Success;

            result += base.InitialLoad();

            return result;
        }
        #endregion Applet Methods
        #region IToDoList Interface Methods

        /// <summary>
        /// A method called by the To Do List form that is used to initialize the Grid and all its
        /// columns.
        /// </summary>
        /// <returns>
        /// A <see cref="Result">Result</see> object whose severity indicates 
        /// the success or failure of this method.
        /// </returns>
        /// <param name="p_grid">
        /// The grid control that requires initialization.
        /// </param>
        /// <param name="p_user">
        /// The <see cref="IAccessUser">IAccessUser</see> interface of the current users access to the system.
        /// </param>
        /// <param name="p_parameters">
        /// The Dictionary that contains all the defined parameters that are set in the
        /// <see cref="T:Welririx.Core.AccessControl.Navigation">Navigation</see> table for this To Do List.
        /// </param>
        /// <remarks>
        /// This method is used to initialize the grid of the To Do List.  It is called by the
        /// To Do List form immediately following Applet Initialization.
        /// </remarks>
        public Result InitializeToDoListGrid(Grid p_grid, IAccessUser p_user, StringDictionary p_parameters)
        {
            Result result = Result.Success;

            Grid grdSuspendedAccounts = p_grid;
            // The Unsuspend handler looks up this grid's state by the ID it is given, so that
            // lookup relies on this ID.
            grdSuspendedAccounts.ID = "grdSuspendedAccounts";
            // Clearing the columns first means a grid handed in again ends up with exactly these
            // three columns.
            grdSuspendedAccounts.Columns.Clear();
            grdSuspendedAccounts.MultiSelect = true;
            grdSuspendedAccounts.CanSort = true;
            GridColumn grdColumnAccountKey = new GridColumn("gcAccountKey", "Account Key");
            grdColumnAccountKey.DataType = DataType.Int;
            grdColumnAccountKey.HideAlways = true;
            grdColumnAccountKey.ToolTip = "Account Key";
            // These columns have no Bind path. The grid is filled from a DataTable whose column
            // names match the grid column IDs (gcAccountKey, gcAccountNumber, gcSuspendDate), so
            // renaming either side breaks the fill.
            grdSuspendedAccounts.Columns.Add(grdColumnAccountKey);
            // Selection is keyed on the hidden account key. The unsuspend loop reads gcAccountKey
            // from each selected row.
            grdSuspendedAccounts.KeyColumn = "gcAccountKey";
            GridColumn grdColumnAccountNumber = new GridColumn("gcAccountNumber", "Account #");
            grdColumnAccountNumber.DataType = DataType.String;
            grdColumnAccountNumber.Width = new Unit("90");
            grdColumnAccountNumber.ToolTip = "Customer Account";
            // Zooming on the number opens the account viewer with the key from gcAccountKey.
            grdColumnAccountNumber.ZoomAccessID = 36321;
            grdColumnAccountNumber.ZoomColumn = "gcAccountKey";
            grdColumnAccountNumber.Zoom = "Welririx.Billing.AccountInformationViewerApplet";
            grdSuspendedAccounts.Columns.Add(grdColumnAccountNumber);
            GridColumn grdColumnSuspendDate = new GridColumn("gcSuspendDate", "Suspended Date");
            grdColumnSuspendDate.DataType = DataType.DateTime;
            grdColumnSuspendDate.Format = EditBox.TextFormats.datetime;
            grdColumnSuspendDate.Width = new Unit("120");
            grdColumnSuspendDate.ToolTip = "Suspended Date";
            grdSuspendedAccounts.Columns.Add(grdColumnSuspendDate);
            // The newest suspensions are listed first. The dates carry no time of day, so rows
            // from the same day have no time order among them.
            grdSuspendedAccounts.SortColumn = "gcSuspendDate";
            grdSuspendedAccounts.SortAscending = false;

            DataTable suspendedAccounts = null;
            result += GetSuspendedAccounts(out suspendedAccounts);

            if(result.IsSuccess)
            {
                // The grid gets data only if the load succeeded. Otherwise it shows its columns
                // with no rows.
                result += grdSuspendedAccounts.AddData(suspendedAccounts);
            }

            return result;
        }
        /// <summary>
        /// A method that is called prior to displaying the To Do List
        /// other than the first time.
        /// </summary>
        /// <returns>
        /// A <see cref="Result">Result</see> object whose ReasonCode indicates whether the 
        /// method failed to run.
        /// </returns>
        /// <remarks>
        /// This method can be used to determine whether prerequisites have been
        /// met before proceeding.
        /// </remarks>
        public Result OnValidate()
        {
            Result result = Result.Success;

            return result;
        }
        /// <summary>
        /// A method that is used to populate the Action button with a menu.
        /// </summary>
        /// <returns>
        /// A <see cref="Result">Result</see> object whose ReasonCode indicates whether 
        /// the menu's actions were successfully populated.
        /// </returns>
        /// <param name="p_commands">
        /// The collection of menu commands.
        /// </param>
        /// <remarks>
        /// Actions can be added to the Action button menu if deemed appropriate by the Applet.
        /// </remarks>
        public Result PopulateToDoListActionCommands(MenuCommandCollection p_commands)
        {
            Result result = Result.Success;

            // The second argument names the handler method, so it must stay in step with
            // OnClickUnsuspendAccounts.
            p_commands.Add(new MenuCommand("Unsuspend", "OnClickUnsuspendAccounts"));

            return result;
        }
        /// <summary>
        /// An overloadable that refreshes the To Do list grid, in response to 
        /// having user input routed from the MainPage to the Applet.
        /// </summary>
        /// <returns>
        /// A <see cref="Result">Result</see> object whose ReasonCode indicates
        /// whether the Grid was successfully updated.
        /// </returns> 
        /// <param name="p_gridId">
        /// The grid ID.
        /// </param>
        /// <param name="p_gsState">
        /// The gsstate (a data strucuture for managing Grid interaction).
        /// See the gsstate documentation for more information.
        /// </param>
        /// <param name="p_user">
        /// The current user.
        /// </param>
        /// <param name="p_parameters">
        /// Parameters from the ToDoList navigation.
        /// </param>
        public Result UpdateToDoListGrid(string p_gridId, GridState p_gsState, IAccessUser p_user, StringDictionary p_parameters)
        {
            Result result = Result.Success;

            DataTable suspendedAccounts = null;
            // A refresh rebuilds the DataTable from a fresh load of the current employee's
            // suspended accounts.
            result += GetSuspendedAccounts(out suspendedAccounts);

            if(result.IsSuccess)
            {
                result += p_gsState.AddData(suspendedAccounts);
            }

            return result;
        }
        /// <summary>
        /// A method that handles the Unsuspend button click event on the To Do List.
        /// </summary>
        /// <param name="p_sGridId">
        /// The ID of the Grid from which the button was clicked.
        /// </param>
        /// <remarks>
        /// This method is registered in the PopulateToDoListActionCommands method.  When
        /// the Unsuspend option in the action button menu is clicked, this method is called.  It will
        /// unsuspend the currently selected Accounts.
        /// </remarks>
        public Result OnClickUnsuspendAccounts(string p_sGridId)
        {
            Result result = Result.Success;

            // A null or empty grid ID replaces the result with a FAILEDOperation error, and no
            // account is touched.
            if(p_sGridId != null && p_sGridId.Length > 0)
            {
                GridState gsGridState;
                result = GetGridState(p_sGridId, out gsGridState);
                if(result.IsSuccess)
                {
                    // An empty selection only shows the SuspendAccountNotSelected notice. Nothing
                    // is loaded or refreshed.
                    if(gsGridState.SelectedRows.Count > 0)
                    {
                        IAccount account = NewComponent("Welririx.Billing.Account", 
                            CurrentUser) as IAccount;

                        if(account != null)
                        {
                            foreach(GridState.GridRow row in gsGridState.SelectedRows)
                            {
                                // One Account component serves every selected row. Clearing it
                                // first stops the previous row's key and suspend fields from
                                // carrying over.
                                result += account.Clear();

                                // Results accumulate with +=, so once the combined result is no
                                // longer a success, any later rows are skipped.
                                if (result.IsSuccess)
                                {
                                    // The key comes from the hidden gcAccountKey cell, which
                                    // GetSuspendedAccounts fills from account.AccountKey.
                                    account.AccountKey = Converter.CastToInt(row.Cells["gcAccountKey"].Value);

                                    // This uses plain assignment, so the result from the account
                                    // load replaces whatever the previous rows had accumulated.
                                    result = account.LoadByKey();

                                    if (result.IsSuccess)
                                    {
                                        // Only accounts that are found and still suspended are
                                        // changed. A row already unsuspended since the grid was
                                        // drawn is skipped without error.
                                        if (!result.IsNoDataFound && account.IsSuspended)
                                        {
                                            account.IsSuspended = false;

                                            // Clearing SuspendBy drops the link to this employee,
                                            // so the account no longer appears in this employee's
                                            // list after the update.
                                            result += account.SuspendBy.Clear();

                                            if (result.IsSuccess)
                                            {
                                                // The suspend date is reset to the framework's
                                                // DateTime default before saving the account.
                                                account.SuspendDateTime = NullDefault.DateTimeDefault;
                                                result += account.Update();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        result += new Result(this, ResultCodesApplet.FAILEDLoad,
                                            ResultSeverity.Error, "Account load FAILED in " +
                                            "OnClickUnsuspendAccounts.");
                                    }
                                }
                            } 

                            // The grid is reloaded only when every row succeeded. After a failure
                            // the old rows stay on screen.
                            if(result.IsSuccess)
                            {
                                DataTable suspendedAccounts = null;
                                result += GetSuspendedAccounts(out suspendedAccounts);

                                if(result.IsSuccess)
                                {
                                    result += gsGridState.AddData(suspendedAccounts);
                                }
                            }
                        }
                        else
                        {
                            result += new Result(this, 
                                ResultCodesApplet.FAILEDLoad,
                                ResultSeverity.Error, "Account component is NULL in " +
                                "OnClickUnsuspendAccounts.");
                        }
                    }
                    else
                    {
                        // The string default is passed as the extra text, so the notice is shown
                        // without formatting.
                        result += DisplayMessage("SuspendAccountNotSelected", NullDefault.StringDefault);
                    }
                }
            }
            else
            {
                result = new Result(this, ResultCodesApplet.FAILEDOperation,
                    ResultSeverity.Error, "FAILED to retrieve GridId in " +
                    "OnClickUnsuspendAccounts.");
            }

            return result;
        }
        /// <summary>
        /// A private method that handles all the work of populating a 
        /// DataTable with suspended accounts.
        /// </summary>
        /// <param name="p_dSuspendedAccounts">
        /// The DataTable that will house the suspended accounts.
        /// </param>
        private Result GetSuspendedAccounts(out DataTable p_dSuspendedAccounts)
        {
            Result result = Result.Success;

            // The table's column names must match the grid column IDs, because AddData maps the
            // values by those names.
            DataTable suspendedAccounts = new DataTable();
            suspendedAccounts.Columns.Add(new DataColumn("gcAccountKey", typeof(int)));
            suspendedAccounts.Columns.Add(new DataColumn("gcAccountNumber", typeof(string)));
            suspendedAccounts.Columns.Add(new DataColumn("gcSuspendDate", typeof(DateTime)));

            IAccountCollection accounts = NewComponent(m_SUSPENDEDACCOUNTSMoniker, 
                CurrentUser) as IAccountCollection;

            if (accounts != null)
            {
                // The load is filtered to the current employee's ID, so this list shows only
                // accounts that employee suspended. CurrentUser.Employee must be set.
                result += accounts.LoadSuspendedAccounts(CurrentUser.Employee.EmployeeID);
            }
            else
            {
                result += new Result(this,
                    ResultCodesApplet.NULLComponent,
                    ResultSeverity.Error, "AccountCollection component is NULL in " +
                    "GetSuspendedAccounts.");
            }

            // Rows are added only when the load succeeded. On failure an empty table with its
            // columns is handed back.
            if (result.IsSuccess)
            {
                suspendedAccounts.Select();

                foreach (IAccount account in accounts)
                {
                    // Taking .Date drops the time of day. An account suspended at 14:35 on a given
                    // day shows midnight of that day.
                    suspendedAccounts.Rows.Add(new object[]{account.AccountKey,
                                                 account.Number,
                                                 account.SuspendDateTime.Date});
                }
            }
            else
            {
                result += new Result(this,
                    ResultCodesApplet.FAILEDLoad,
                    ResultSeverity.Error, "AccountCollection component is NULL in " +
                    "GetSuspendedAccounts.");
            }
           
           // The out table is always assigned, even on failure, and it then holds no rows.
           p_dSuspendedAccounts = suspendedAccounts; 

            return result;
        }
        /// <summary>
        /// A private method that handles pulling back the data from the Grid for the purposes
        /// of performing operations on that data.
        /// </summary>
        /// <param name="p_sGridId">
        /// The ID of the Grid to be retrieved.
        /// </param>
        /// <param name="p_gsGridState">
        /// An out parameter containing the GridState of the Grid.
        /// </param>
        private Result GetGridState(string p_sGridId, out GridState p_gsGridState)
        {
            Result result = Result.Success;
            GridState gsGridState = null;
            // Any control value whose name contains the grid ID counts as a match, not only an
            // exact name.
            object oControlObject = GetControlValueContaining(p_sGridId);
            if(oControlObject != null)
            {
                // The cast yields null for a value that is not a GridState, while the result stays
                // a success.
                gsGridState = oControlObject as GridState;
            }
            else
            {
                result += new Result(this,
                    ResultCodesApplet.NOTFOUNDControl,
                    ResultSeverity.Error,
                    "Control "+ p_sGridId + " NOT FOUND in GetGridState.");
            }

            p_gsGridState = gsGridState;

            return result;
        }
        /// <summary>
        /// A private method that loads and optionally formats localized strings and passes
        /// them on for display.
        /// </summary>
        /// <param name="p_sMsgID">
        /// The order ID of the message that is to loaded.
        /// </param>
        /// <param name="p_sExtra">
        /// An string that may be passed to format the message.  This parameter is optional
        /// because it is unused in most messages.
        /// </param>
        private Result DisplayMessage(string p_sMsgID, string p_sExtra)
        {
            Result result = Result.Success;

            // The message ID is also the fallback text when no string table is loaded.
            string sMessage = p_sMsgID;

            if(ServerApplication.Strings != null)
            {
                result = ServerApplication.Strings.LoadLocalString(ref sMessage, this, p_sMsgID);
            }

            // The message box opens only when the lookup succeeded and produced non-empty text.
            if(result.IsSuccess && sMessage != null && sMessage.Length > 0)
            {
                // Formatting is applied only when extra text is supplied.
                if(p_sExtra != NullDefault.StringDefault && p_sExtra.Length > 0)
                {
                    sMessage = String.Format(sMessage, p_sExtra);
                }
                result += OpenMessageBox(sMessage);
            }

            return result;
        }   
        #endregion IToDoList Interface Methods
        #region ResultCodes
        /// <summary>
        /// Contains result codes that are exposed by the SuspendedAccountListApplet.
        /// </summary>
        /// <summary xmlns="">
        /// Codes used to identify the basic disposition of the operations performed.
        /// </summary>
        public struct ResultCodesApplet
        {
            /// <summary>
            /// Failed to load object.
            /// </summary>
            public const long FAILEDLoad = 1;
            /// <summary>
            /// Failed to perform operation.
            /// </summary>
            public const long FAILEDOperation = 2;
            /// <summary>
            /// Control not found.
            /// </summary>
            public const long NOTFOUNDControl = 3;
            /// <summary>
            /// Component is null.
            /// </summary>
            public const long NULLComponent = 4;
        }
        #endregion ResultCodes
    }
}
