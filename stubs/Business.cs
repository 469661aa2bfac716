// A stand-in of the Welririx framework, which can't be had here: only the members that the
// Billing applets and components use.
namespace Welririx.Core.Business
{
    /// <summary>
    /// An employee: the user who is signed in, or the one who suspended an account.
    /// </summary>
    public class Employee
    {
        /// <summary>
        /// Constructs an empty Employee.
        /// </summary>
        public Employee()
        {
            Clear();
        }
        /// <summary>
        /// The employee's ID.
        /// </summary>
        public string EmployeeID { get; set; }
        /// <summary>
        /// The employee's contact details.
        /// </summary>
        public Contact Contact { get; } = new Contact();
        /// <summary>
        /// Empties the employee.
        /// </summary>
        public Result Clear()
        {
            EmployeeID = NullDefault.StringDefault;
            Contact.Identity.FullName = NullDefault.StringDefault;

            return Result.Success;
        }
    }

    /// <summary>
    /// The contact details of a person.
    /// </summary>
    public class Contact
    {
        /// <summary>
        /// The person's identity.
        /// </summary>
        public Identity Identity { get; } = new Identity();
    }

    /// <summary>
    /// Who a person is.
    /// </summary>
    public class Identity
    {
        /// <summary>
        /// The person's full name.
        /// </summary>
        public string FullName { get; set; }
    }
}
