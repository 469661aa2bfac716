// A stand-in of the Welririx framework, which can't be had here: only the members that the
// Billing applets and components use.
using System;

namespace Welririx.Core
{
    /// <summary>
    /// The severity of a <see cref="Result">Result</see>.
    /// </summary>
    public enum ResultSeverity
    {
        /// <summary>
        /// A load that found nothing without failing. It is the mildest severity, so any other
        /// result outweighs it.
        /// </summary>
        NoDataFound,
        /// <summary>
        /// The operation succeeded.
        /// </summary>
        Success,
        /// <summary>
        /// The operation failed.
        /// </summary>
        Error
    }

    /// <summary>
    /// The outcome of an operation: its severity, a reason code and a reason text.
    /// </summary>
    public class Result
    {
        #region Constructors
        /// <summary>
        /// Constructs a Result.
        /// </summary>
        /// <param name="p_source">The object that reports the result.</param>
        /// <param name="p_reasonCode">The reason code, one of the source's result codes.</param>
        /// <param name="p_severity">The severity.</param>
        /// <param name="p_reasonText">The text that tells what happened.</param>
        public Result(object p_source, long p_reasonCode, ResultSeverity p_severity, string p_reasonText)
        {
            ReasonCode = p_reasonCode;
            Severity = p_severity;
            ReasonText = p_reasonText;
        }
        #endregion Constructors
        #region Properties
        /// <summary>
        /// A new success result.
        /// </summary>
        public static Result Success
        {
            get { return new Result(null, 0, ResultSeverity.Success, NullDefault.StringDefault); }
        }
        /// <summary>
        /// The reason code.
        /// </summary>
        public long ReasonCode { get; private set; }
        /// <summary>
        /// The severity.
        /// </summary>
        public ResultSeverity Severity { get; private set; }
        /// <summary>
        /// The text that tells what happened.
        /// </summary>
        public string ReasonText { get; private set; }
        /// <summary>
        /// True unless the result is an error.
        /// </summary>
        public bool IsSuccess
        {
            get { return Severity != ResultSeverity.Error; }
        }
        /// <summary>
        /// True for a load that found nothing without failing.
        /// </summary>
        public bool IsNoDataFound
        {
            get { return Severity == ResultSeverity.NoDataFound; }
        }
        #endregion Properties
        #region Operators
        /// <summary>
        /// Combines two results into a new one: the graver severity wins, with its reason, and
        /// on a tie the first result's.
        /// </summary>
        public static Result operator +(Result p_first, Result p_second)
        {
            Result graver = p_second.Severity > p_first.Severity ? p_second : p_first;
            return new Result(null, graver.ReasonCode, graver.Severity, graver.ReasonText);
        }
        #endregion Operators
    }

    /// <summary>
    /// The values that stand for "no value".
    /// </summary>
    public static class NullDefault
    {
        /// <summary>
        /// The string that stands for no value.
        /// </summary>
        public const string StringDefault = "";
        /// <summary>
        /// The date and time that stands for no value.
        /// </summary>
        public static readonly DateTime DateTimeDefault = DateTime.MinValue;
    }

    /// <summary>
    /// Conversions of loosely typed values.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Converts a value to an int: null and DBNull give 0.
        /// </summary>
        public static int CastToInt(object p_value)
        {
            return p_value == null || p_value is DBNull ? 0 : Convert.ToInt32(p_value);
        }
    }
}
