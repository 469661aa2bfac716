// A stand-in of the Welririx framework, which can't be had here: only the members that the
// Billing applets use, and the calls with which a host runs them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Resources;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
    /// <summary>
    /// The base of the Applets that a page hosts.
    /// </summary>
    public abstract class VisualApplet
    {
        #region Fields
        private IAccessUser m_user;
        #endregion Fields
        #region Properties
        /// <summary>
        /// The user the Applet works for, set by SetDefaultValues.
        /// </summary>
        public IAccessUser CurrentUser { get; private set; }
        /// <summary>
        /// The control values that the host posts back, by control name.
        /// </summary>
        public IDictionary<string, object> ControlValues { get; } = new Dictionary<string, object>();
        /// <summary>
        /// The text of the last message box the Applet opened, null when it opened none.
        /// </summary>
        public string MessageBoxText { get; private set; }
        #endregion Properties
        #region Applet Methods
        /// <summary>
        /// Runs the Applet's lifecycle for a user, as its host does: SetDefaultValues,
        /// CleanUpStateSettings, InitialLoad and InitView, stopping at the first failure.
        /// </summary>
        /// <param name="p_user">The user the Applet works for.</param>
        public Result Start(IAccessUser p_user)
        {
            m_user = p_user;
            Result result = SetDefaultValues();

            if(result.IsSuccess)
            {
                CleanUpStateSettings();
                result += InitialLoad();
            }
            if(result.IsSuccess)
            {
                result += InitView();
            }

            return result;
        }
        /// <summary>
        /// Sets the Applet's fields to their defaults, CurrentUser among them.
        /// </summary>
        protected virtual Result SetDefaultValues()
        {
            CurrentUser = m_user;
            MessageBoxText = null;

            return Result.Success;
        }
        /// <summary>
        /// Removes state before InitialLoad.
        /// </summary>
        protected virtual void CleanUpStateSettings()
        { }
        /// <summary>
        /// Initializes the Applet's state.
        /// </summary>
        protected virtual Result InitialLoad()
        {
            return Result.Success;
        }
        /// <summary>
        /// Initializes the Applet's view.
        /// </summary>
        public virtual Result InitView()
        {
            return Result.Success;
        }
        #endregion Applet Methods
        #region Helper Methods
        /// <summary>
        /// Creates the component of a full class name from the loaded assemblies.
        /// </summary>
        /// <param name="p_moniker">The component's full class name.</param>
        /// <param name="p_user">The user the component works for.</param>
        /// <returns>The component, or null when no loaded assembly holds the class.</returns>
        protected object NewComponent(string p_moniker, IAccessUser p_user)
        {
            foreach(System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(p_moniker);
                if(type != null)
                {
                    return Activator.CreateInstance(type);
                }
            }

            return null;
        }
        /// <summary>
        /// Creates the component that implements T: the class named like T less its leading I,
        /// in T's namespace.
        /// </summary>
        /// <param name="p_user">The user the component works for.</param>
        protected T NewComponent<T>(IAccessUser p_user) where T : class
        {
            return NewComponent(typeof(T).Namespace + "." + typeof(T).Name.Substring(1), p_user) as T;
        }
        /// <summary>
        /// Gives the posted control value whose name contains an ID.
        /// </summary>
        /// <param name="p_id">The control's ID.</param>
        /// <returns>The value, or null when no posted control name contains the ID.</returns>
        protected object GetControlValueContaining(string p_id)
        {
            foreach(KeyValuePair<string, object> control in ControlValues)
            {
                if(control.Key.Contains(p_id))
                {
                    return control.Value;
                }
            }

            return null;
        }
        /// <summary>
        /// Shows a message box; the host reads its text from MessageBoxText.
        /// </summary>
        /// <param name="p_text">The message.</param>
        protected Result OpenMessageBox(string p_text)
        {
            MessageBoxText = p_text;

            return Result.Success;
        }
        #endregion Helper Methods
    }

    /// <summary>
    /// An Applet that the To Do List form shows as a grid with action commands.
    /// </summary>
    public interface IToDoList
    {
        /// <summary>
        /// Initializes the grid and its columns.
        /// </summary>
        Result InitializeToDoListGrid(Grid p_grid, IAccessUser p_user, StringDictionary p_parameters);
        /// <summary>
        /// Called before the To Do List is shown again.
        /// </summary>
        Result OnValidate();
        /// <summary>
        /// Adds the commands of the Action button.
        /// </summary>
        Result PopulateToDoListActionCommands(MenuCommandCollection p_commands);
        /// <summary>
        /// Refreshes the grid's state.
        /// </summary>
        Result UpdateToDoListGrid(string p_gridId, GridState p_gsState, IAccessUser p_user, StringDictionary p_parameters);
    }

    /// <summary>
    /// A command of a menu: its text and the name of the Applet method that handles it.
    /// </summary>
    public class MenuCommand
    {
        /// <summary>
        /// Constructs a MenuCommand.
        /// </summary>
        /// <param name="p_text">The text shown.</param>
        /// <param name="p_handler">The name of the Applet method called with the grid ID.</param>
        public MenuCommand(string p_text, string p_handler)
        {
            Text = p_text;
            Handler = p_handler;
        }
        /// <summary>
        /// The text shown.
        /// </summary>
        public string Text { get; private set; }
        /// <summary>
        /// The name of the Applet method that handles the command.
        /// </summary>
        public string Handler { get; private set; }
    }

    /// <summary>
    /// The commands of a menu.
    /// </summary>
    public class MenuCommandCollection : Collection<MenuCommand>
    { }

    /// <summary>
    /// The application that hosts the Applets.
    /// </summary>
    public static class ServerApplication
    {
        /// <summary>
        /// The localized strings.
        /// </summary>
        public static LocalStrings Strings { get; } = new LocalStrings();
    }

    /// <summary>
    /// The localized strings: each caller's from the string resource named Strings in its
    /// own namespace and assembly.
    /// </summary>
    public class LocalStrings
    {
        /// <summary>
        /// Loads the text of a string ID.
        /// </summary>
        /// <param name="p_text">Set to the text when the ID is found.</param>
        /// <param name="p_source">The caller, whose assembly holds the strings.</param>
        /// <param name="p_id">The string ID.</param>
        public Result LoadLocalString(ref string p_text, object p_source, string p_id)
        {
            Type source = p_source.GetType();
            string text = null;

            try
            {
                text = new ResourceManager(source.Namespace + ".Strings", source.Assembly).GetString(p_id);
            }
            catch(MissingManifestResourceException)
            { }

            if(text == null)
            {
                return new Result(this, 1, ResultSeverity.Error,
                    "String " + p_id + " NOT FOUND for " + source.FullName + ".");
            }

            p_text = text;

            return Result.Success;
        }
    }
}
