using System;
using System.Collections.Specialized;
using System.Web.UI.WebControls;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
    /// <summary>
    /// An Applet that displays all suspended Accounts.
    /// </summary>
    /// <summary xmlns="">
    /// This Applet show all suspended Accounts.
    /// </summary>
    public class AllSuspendedAccountListApplet : VisualApplet, IToDoList
    {
        #region Constant
        /// <summary>
        /// The moniker used to instantiate an AccountCollection component.
        /// </summary>
        private const string m_ALLSUSPENDEDACCOUNTSMoniker = "Welririx.Billing.AccountCollection";
        #endregion Constant
        #region Constructors
        /// <summary>
        /// Constructs an AllSuspendedAccountListApplet instance.
        /// </summary>
        /// <summary xmlns="">
        /// This constructor does nothing more than call the base (VisualApplet)
        /// constructor.
        /// </summary>
        public AllSuspendedAccountListApplet()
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
            // SetDefaultValues must call the base implementation, because the base is where
            // CurrentUser is set, and every NewComponent call in this class passes CurrentUser.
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
            // There is no applet-specific state to clear, so only the base cleanup runs.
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
            // This returns success without calling the base InitView. The grid is built in
            // InitializeToDoListGrid, not here.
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
            // The base InitialLoad must still run. This list adds no state of its own to reload.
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

            Grid grdAllSuspendedAccounts = p_grid;
            // The Unsuspend handler locates the grid's state through the grid ID it is given, so
            // that lookup depends on this ID.
            grdAllSuspendedAccounts.ID = "grdAllSuspendedAccounts";
            // Existing columns are cleared first, so a grid handed in again gets exactly the four
            // columns below.
            grdAllSuspendedAccounts.Columns.Clear();
            // Multiple selection lets one Unsuspend click lift several suspensions in a single
            // pass.
            grdAllSuspendedAccounts.MultiSelect = true;
            grdAllSuspendedAccounts.CanSort = true;
            GridColumn grdColumnAccountKey = new GridColumn("gcAccountKey", "Account Key");
            grdColumnAccountKey.DataType = DataType.Int;
            grdColumnAccountKey.HideAlways = true;
            grdColumnAccountKey.ToolTip = "Account Key";
            // Every Bind path starts at Account because the grid is filled directly from an
            // IAccountCollection, not from a DataTable.
            grdColumnAccountKey.Bind = "Account.AccountKey";
            grdAllSuspendedAccounts.Columns.Add(grdColumnAccountKey);
            // Selected rows are identified by this hidden key column. The unsuspend loop reads
            // gcAccountKey from each selected row to reload the account.
            grdAllSuspendedAccounts.KeyColumn = "gcAccountKey";
            GridColumn grdColumnAccountNumber = new GridColumn("gcAccountNumber", "Account #");
            grdColumnAccountNumber.DataType = DataType.String;
            grdColumnAccountNumber.Width = new Unit("90");
            grdColumnAccountNumber.ToolTip = "Customer Account";
            grdColumnAccountNumber.Bind = "Account.Number";
            // Zooming on the account number opens the account viewer, and passes it the key from
            // gcAccountKey rather than the displayed number.
            grdColumnAccountNumber.ZoomAccessID = 36321;
            grdColumnAccountNumber.ZoomColumn = "gcAccountKey";
            grdColumnAccountNumber.Zoom = "Welririx.Billing.AccountInformationViewerApplet";
            grdAllSuspendedAccounts.Columns.Add(grdColumnAccountNumber);
            GridColumn grdColumnSuspendDate = new GridColumn("gcSuspendDate", "Suspended Date");
            grdColumnSuspendDate.DataType = DataType.DateTime;
            grdColumnSuspendDate.Format = EditBox.TextFormats.datetime;
            grdColumnSuspendDate.Width = new Unit("135");
            grdColumnSuspendDate.ToolTip = "Suspended Date";
            grdColumnSuspendDate.Bind = "Account.SuspendDateTime";
            grdAllSuspendedAccounts.Columns.Add(grdColumnSuspendDate);
            // The default sort is the newest suspension first, because SortAscending is false on
            // the suspended date column.
            grdAllSuspendedAccounts.SortColumn = "gcSuspendDate";
            grdAllSuspendedAccounts.SortAscending = false;
            GridColumn grdColumnSuspendedBy = new GridColumn("gcSuspendedBy", "Suspended By");
            grdColumnSuspendedBy.DataType = DataType.String;
            grdColumnSuspendedBy.ToolTip = "Suspended By";
            // The Suspended By name is reached through the suspender's contact identity.
            // Unsuspending clears SuspendBy, so an account would show no name here once lifted.
            grdColumnSuspendedBy.Bind = "Account.SuspendBy.Contact.Identity.FullName";
            grdAllSuspendedAccounts.Columns.Add(grdColumnSuspendedBy);

            IAccountCollection allSuspendedAccounts = null;
            // When the load fails, AddData is skipped and the grid keeps its columns but shows no
            // rows. The failure is returned to the caller.
            result += GetAllSuspendedAccounts(out allSuspendedAccounts);

            if(result.IsSuccess)
            {
                result += grdAllSuspendedAccounts.AddData(allSuspendedAccounts);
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

            // The second argument names the handler method. Renaming OnClickUnsuspendAccounts
            // means changing this string as well.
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

            IAccountCollection allSuspendedAccounts = null;
            // A refresh reloads the full suspended list from the source rather than reusing the
            // rows already on screen.
            result += GetAllSuspendedAccounts(out allSuspendedAccounts);

            if(result.IsSuccess)
            {
                result += p_gsState.AddData(allSuspendedAccounts);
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

            // A null or empty grid ID replaces the result with a FAILEDOperation error, and
            // nothing is loaded or changed.
            if(p_sGridId != null && p_sGridId.Length > 0)
            {
                GridState gsGridState;
                result = GetGridState(p_sGridId, out gsGridState);
                if(result.IsSuccess)
                {
                    // With no rows selected, no Account component is created. The user only gets
                    // the SuspendAccountNotSelected notice, and the grid is not refreshed.
                    if(gsGridState.SelectedRows.Count > 0)
                    {
                        IAccount account = NewComponent("Welririx.Billing.Account", 
                            CurrentUser) as IAccount;

                        if(account != null)
                        {
                            foreach(GridState.GridRow row in gsGridState.SelectedRows)
                            {
                                // One Account component is reused for every selected row. Clearing
                                // it first keeps the previous row's key and suspend fields from
                                // carrying into the next load.
                                result += account.Clear();

                                // Results accumulate across rows with +=. Once the combined result
                                // stops being a success, the remaining selected rows are skipped.
                                if (result.IsSuccess)
                                {
                                    // The key is taken from the hidden gcAccountKey cell, not from
                                    // the visible account number.
                                    account.AccountKey = Converter.CastToInt(row.Cells["gcAccountKey"].Value);

                                    result += account.LoadByKey();

                                    if (result.IsSuccess)
                                    {
                                        // Only accounts that are found and still suspended are
                                        // changed. A row already unsuspended since the grid was
                                        // drawn is passed over without error.
                                        if (!result.IsNoDataFound && account.IsSuspended)
                                        {
                                            account.IsSuspended = false;

                                            // The suspender reference is cleared together with the
                                            // flag, so the account no longer records who suspended
                                            // it.
                                            result += account.SuspendBy.Clear();

                                            if (result.IsSuccess)
                                            {
                                                // The suspend date is reset to the framework's
                                                // DateTime default before saving, so no stale date
                                                // stays on an unsuspended account.
                                                account.SuspendDateTime = NullDefault.DateTimeDefault;
                                                result += account.Update();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // When a load fails, a FAILEDLoad error is added on top of
                                        // the load's own result, and the loop moves on to the next
                                        // row.
                                        result += new Result(this, ResultCodesApplet.FAILEDLoad,
                                            ResultSeverity.Error, "Account load FAILED in " +
                                            "OnClickUnsuspendAccounts.");
                                    }
                                }
                            } 

                            // The grid is reloaded only when every row succeeded. After any
                            // failure the grid keeps the rows it showed before the click.
                            if(result.IsSuccess)
                            {
                                IAccountCollection allSuspendedAccounts = null;
                                result += GetAllSuspendedAccounts(out allSuspendedAccounts);

                                if(result.IsSuccess)
                                {
                                    // The refreshed rows go into the same grid state that supplied
                                    // the selection, so unsuspended accounts drop out of the list.
                                    result += gsGridState.AddData(allSuspendedAccounts);
                                }
                            }
                        }
                        else
                        {
                            result += new Result(this, 
                                ResultCodesApplet.NULLComponent,
                                ResultSeverity.Error, "Account component is NULL in " +
                                "OnClickUnsuspendAccounts.");
                        }
                    }
                    else
                    {
                        // The string default is passed as the extra text, so DisplayMessage shows
                        // the notice without formatting it.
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
        /// A private method that handles all the work of loading an
        /// Account collection with all suspended accounts.
        /// </summary>
        /// <param name="allSuspendedAccounts">
        /// The Account collection that contains all the suspended accounts.
        /// </param>
        private Result GetAllSuspendedAccounts(out IAccountCollection allSuspendedAccounts)
        {
            Result result = Result.Success;
            
            // A new collection is created on every call, so each load reflects the current stored
            // state.
            IAccountCollection suspendedAccounts = NewComponent<IAccountCollection>(
                    CurrentUser);

            if (suspendedAccounts != null)
            {
                // The string default is passed as the filter here. SuspendedAccountListApplet
                // passes the current employee's ID instead, which is how it narrows its list.
                result += suspendedAccounts.LoadSuspendedAccounts(
                    NullDefault.StringDefault);
            }
            else
            {
                result += new Result(this,
                    ResultCodesApplet.NULLComponent,
                    ResultSeverity.Error, "AccountCollection component is NULL in " +
                    "GetAllSuspendedAccounts.");
            }

            // The out value is assigned on every path, including when the component could not be
            // created. Callers check the result before they use it.
            allSuspendedAccounts = suspendedAccounts;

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

            // The out value is always assigned, and it is null when the control was not found.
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

            // The message ID doubles as the fallback text. If no string table is loaded, the ID
            // itself is what the user sees.
            string sMessage = p_sMsgID;

            if(ServerApplication.Strings != null)
            {
                result = ServerApplication.Strings.LoadLocalString(ref sMessage, this, p_sMsgID); 
            }

            // The message box opens only for a successful lookup that produced non-empty text.
            if(result.IsSuccess && sMessage != null && sMessage.Length > 0)
            {
                // String.Format runs only when extra text is supplied, so a message without
                // placeholders is shown unchanged.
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
        /// Contains result codes that are exposed by the AllSuspendedAccountListApplet.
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
