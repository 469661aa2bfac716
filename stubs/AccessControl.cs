// A stand-in of the Welririx framework, which can't be had here: only the members that the
// Billing applets and components use.
using Welririx.Core.Business;

namespace Welririx.Core.AccessControl
{
    /// <summary>
    /// A user's access to the system.
    /// </summary>
    public interface IAccessUser
    {
        /// <summary>
        /// The employee who is signed in.
        /// </summary>
        Employee Employee { get; }
    }

    /// <summary>
    /// The stand-in of the sign-in: the user of an employee ID, taken as it is given, with no
    /// password and no check.
    /// </summary>
    public class AccessUser : IAccessUser
    {
        /// <summary>
        /// Constructs the user of an employee.
        /// </summary>
        /// <param name="p_employeeId">The employee's ID.</param>
        public AccessUser(string p_employeeId)
        {
            Employee.EmployeeID = p_employeeId;
        }
        /// <summary>
        /// The employee who is signed in.
        /// </summary>
        public Employee Employee { get; } = new Employee();
    }
}
