// A stand-in of the Welririx framework, which can't be had here: only the members that the
// Billing applets use, and what a host reads and posts back.
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;

using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// The type of a grid column's values.
    /// </summary>
    public enum DataType
    {
        /// <summary>Whole numbers.</summary>
        Int,
        /// <summary>Text.</summary>
        String,
        /// <summary>Dates and times.</summary>
        DateTime
    }

    /// <summary>
    /// The edit box control: only its text formats.
    /// </summary>
    public class EditBox
    {
        /// <summary>
        /// The formats in which values are shown.
        /// </summary>
        public static class TextFormats
        {
            /// <summary>A date with its time.</summary>
            public const string datetime = "yyyy-MM-dd HH:mm";
        }
    }

    /// <summary>
    /// A column of a grid.
    /// </summary>
    public class GridColumn
    {
        /// <summary>
        /// Constructs a GridColumn.
        /// </summary>
        /// <param name="p_id">The column's ID.</param>
        /// <param name="p_caption">The column's caption.</param>
        public GridColumn(string p_id, string p_caption)
        {
            ID = p_id;
            Caption = p_caption;
        }
        /// <summary>The column's ID.</summary>
        public string ID { get; private set; }
        /// <summary>The column's caption.</summary>
        public string Caption { get; private set; }
        /// <summary>The type of the column's values.</summary>
        public DataType DataType { get; set; }
        /// <summary>True when the column is never shown.</summary>
        public bool HideAlways { get; set; }
        /// <summary>The column's tool tip.</summary>
        public string ToolTip { get; set; }
        /// <summary>
        /// The path of the value in each item the grid is filled from: its first segment names
        /// the item itself, the rest its properties.
        /// </summary>
        public string Bind { get; set; }
        /// <summary>The column's width.</summary>
        public Unit Width { get; set; }
        /// <summary>The format in which the values are shown.</summary>
        public string Format { get; set; }
        /// <summary>The Applet opened by zooming on a value.</summary>
        public string Zoom { get; set; }
        /// <summary>The column whose value the zoomed Applet gets.</summary>
        public string ZoomColumn { get; set; }
        /// <summary>The access ID of the zoomed Applet.</summary>
        public int ZoomAccessID { get; set; }
    }

    /// <summary>
    /// A grid: its columns, and its state, which the host posts back.
    /// </summary>
    public class Grid
    {
        /// <summary>
        /// Constructs an empty Grid.
        /// </summary>
        public Grid()
        {
            State = new GridState(this);
        }
        /// <summary>The grid's ID.</summary>
        public string ID { get; set; }
        /// <summary>The grid's columns.</summary>
        public List<GridColumn> Columns { get; } = new List<GridColumn>();
        /// <summary>True when several rows can be selected.</summary>
        public bool MultiSelect { get; set; }
        /// <summary>True when the user can sort the rows.</summary>
        public bool CanSort { get; set; }
        /// <summary>The ID of the column that holds each row's key.</summary>
        public string KeyColumn { get; set; }
        /// <summary>The ID of the column the rows are sorted on.</summary>
        public string SortColumn { get; set; }
        /// <summary>True for ascending order, false for descending.</summary>
        public bool SortAscending { get; set; }
        /// <summary>The grid's rows and selection.</summary>
        public GridState State { get; private set; }
        /// <summary>
        /// Fills the grid's rows; see <see cref="GridState.AddData">GridState.AddData</see>.
        /// </summary>
        public Result AddData(object p_data)
        {
            return State.AddData(p_data);
        }
    }

    /// <summary>
    /// The rows of a grid and which of them are selected.
    /// </summary>
    public class GridState
    {
        #region Fields
        private readonly Grid m_grid;
        private readonly List<GridRow> m_rows = new List<GridRow>();
        #endregion Fields
        /// <summary>
        /// Constructs the state of a grid.
        /// </summary>
        public GridState(Grid p_grid)
        {
            m_grid = p_grid;
        }
        /// <summary>The rows, in the grid's sort order.</summary>
        public IList<GridRow> Rows
        {
            get { return m_rows.AsReadOnly(); }
        }
        /// <summary>The selected rows.</summary>
        public IList<GridRow> SelectedRows
        {
            get { return m_rows.Where(row => row.Selected).ToList(); }
        }
        /// <summary>
        /// Replaces the rows with the data, in the grid's sort order: a DataTable fills each
        /// column from the table column of the same name, any other collection from each item
        /// by the column's Bind path.
        /// </summary>
        /// <param name="p_data">A DataTable or a collection of items.</param>
        public Result AddData(object p_data)
        {
            DataTable table = p_data as DataTable;
            List<GridRow> rows = new List<GridRow>();

            foreach(object item in table != null ? table.Rows : (IEnumerable)p_data)
            {
                GridRow row = new GridRow();
                foreach(GridColumn column in m_grid.Columns)
                {
                    object value = table != null ? ValueOf((DataRow)item, column.ID) : ValueOf(item, column.Bind);
                    row.Cells[column.ID] = new GridCell(value);
                }
                rows.Add(row);
            }

            m_rows.Clear();
            if(m_grid.SortColumn == null)
            {
                m_rows.AddRange(rows);
            }
            else if(m_grid.SortAscending)
            {
                m_rows.AddRange(rows.OrderBy(row => row.Cells[m_grid.SortColumn].Value, Comparer<object>.Default));
            }
            else
            {
                m_rows.AddRange(rows.OrderByDescending(row => row.Cells[m_grid.SortColumn].Value, Comparer<object>.Default));
            }

            return Result.Success;
        }
        private static object ValueOf(DataRow p_row, string p_column)
        {
            object value = p_row.Table.Columns.Contains(p_column) ? p_row[p_column] : null;

            return value is System.DBNull ? null : value;
        }
        private static object ValueOf(object p_item, string p_bind)
        {
            if(p_bind == null)
            {
                return null;
            }

            object value = p_item;
            foreach(string property in p_bind.Split('.').Skip(1))
            {
                value = value == null ? null : value.GetType().GetProperty(property).GetValue(value, null);
            }

            return value;
        }

        /// <summary>
        /// A row of a grid.
        /// </summary>
        public class GridRow
        {
            /// <summary>The row's cells, by column ID.</summary>
            public Dictionary<string, GridCell> Cells { get; } = new Dictionary<string, GridCell>();
            /// <summary>True when the row is selected.</summary>
            public bool Selected { get; set; }
        }

        /// <summary>
        /// A cell of a grid row.
        /// </summary>
        public class GridCell
        {
            /// <summary>
            /// Constructs a cell holding a value.
            /// </summary>
            public GridCell(object p_value)
            {
                Value = p_value;
            }
            /// <summary>The cell's value.</summary>
            public object Value { get; private set; }
        }
    }
}
