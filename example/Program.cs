/*
 * Runs one To Do List applet from the command line. It finds the applet class by name in the
 * assembly that holds Account and starts it for a user built from the employee ID. It then
 * collects the applet's action commands, fills a grid and prints both. A third argument can
 * refresh the grid, or select rows by key and run the applet's Unsuspend handler by reflection.
 * The exit code is 2 for wrong usage or an unknown applet, and 0 otherwise.
 */
using System;
using System.Collections.Specialized;
using System.Linq;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing.Example
{
    /// <summary>
    /// Does the To Do List form's part for one applet:
    /// <c>mono Welririx.Billing.Example.exe &lt;applet class name&gt; &lt;employee ID&gt;
    /// [Refresh | Unsuspend [account key ...]]</c>.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] p_args)
        {
            if(p_args.Length < 2)
            {
                Console.Error.WriteLine("usage: <applet class name> <employee ID> [Refresh | Unsuspend [account key ...]]");
                return 2;
            }

            IAccessUser user = new AccessUser(p_args[1]);
            // The name is prefixed with the namespace, so an argument X looks up
            // Welririx.Billing.X.
            Type appletType = typeof(Account).Assembly.GetType("Welririx.Billing." + p_args[0]);
            if(appletType == null)
            {
                Console.Error.WriteLine("No applet " + p_args[0] + ".");
                return 2;
            }
            // The class needs a public parameterless constructor, and the casts throw
            // InvalidCastException unless it derives from VisualApplet and implements IToDoList.
            VisualApplet applet = (VisualApplet)Activator.CreateInstance(appletType);
            IToDoList toDoList = (IToDoList)applet;
            StringDictionary parameters = new StringDictionary();

            Print(applet.Start(user));
            MenuCommandCollection commands = new MenuCommandCollection();
            // The commands must be collected here, because the Unsuspend branch looks up its
            // handler in this collection.
            Print(toDoList.PopulateToDoListActionCommands(commands));
            Console.WriteLine("Commands: " + string.Join(", ", commands.Select(c => c.Text + " (" + c.Handler + ")")));

            Grid grid = new Grid();
            Print(toDoList.InitializeToDoListGrid(grid, user, parameters));
            Print(grid);

            string action = p_args.Length > 2 ? p_args[2] : null;
            if(action == "Refresh")
            {
                Print(toDoList.OnValidate());
                Print(toDoList.UpdateToDoListGrid(grid.ID, grid.State, user, parameters));
                Print(grid);
            }
            else if(action == "Unsuspend")
            {
                // Keys are the fourth argument onward; with none, every row ends up unselected.
                string[] keys = p_args.Skip(3).ToArray();
                foreach(GridState.GridRow row in grid.State.Rows)
                {
                    // Keys are matched as text, so a key cell holding the int 42 matches the
                    // argument "42".
                    row.Selected = keys.Contains(Convert.ToString(row.Cells[grid.KeyColumn].Value));
                }
                // GetControlValueContaining finds posted values by substring, so an applet asking
                // for the grid ID matches this name.
                applet.ControlValues["ctl00$" + grid.ID + "$State"] = grid.State;
                // First throws InvalidOperationException when the applet added no command with the
                // text Unsuspend.
                MenuCommand command = commands.First(c => c.Text == "Unsuspend");
                // GetMethod finds only public methods, and the handler must take the grid ID and
                // return a Result.
                Result result = (Result)appletType.GetMethod(command.Handler).Invoke(applet, new object[] { grid.ID });
                if(applet.MessageBoxText != null)
                {
                    Console.WriteLine("Message: " + applet.MessageBoxText);
                }
                Console.WriteLine("Result: " + result.Severity + " " + result.ReasonCode + " " + result.ReasonText);
                Print(grid);
            }

            return 0;
        }
        private static void Print(Result p_result)
        {
            // IsSuccess is false only for Error, so Success and NoDataFound print nothing.
            if(!p_result.IsSuccess)
            {
                Console.WriteLine("Result: " + p_result.Severity + " " + p_result.ReasonCode + " " + p_result.ReasonText);
            }
        }
        private static void Print(Grid p_grid)
        {
            // Hidden columns are dropped from both the header and the rows, so the tab-separated
            // fields line up.
            GridColumn[] columns = p_grid.Columns.Where(c => !c.HideAlways).ToArray();
            Console.WriteLine(string.Join("\t", columns.Select(c => c.Caption)));
            foreach(GridState.GridRow row in p_grid.State.Rows)
            {
                // A column Format such as yyyy-MM-dd HH:mm becomes the pattern {0:yyyy-MM-dd
                // HH:mm}, and a null value prints as empty.
                Console.WriteLine(string.Join("\t", columns.Select(c => c.Format == null ?
                    Convert.ToString(row.Cells[c.ID].Value) : string.Format("{0:" + c.Format + "}", row.Cells[c.ID].Value))));
            }
        }
    }
}
