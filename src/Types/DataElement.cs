//+===========================================================================
// FILE DESCRIPTION:  DataElement
//                    one field of an operation's data dialog, with its values
//                    per page and row.
//===========================================================================+
namespace BelneLia.BatchPlus.Types
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// One field of an operation. Its values are kept per cell, a cell being one row of one page.
    /// The current cell is chosen by the page manager's PageIndex (paged elements only) and by
    /// RowIndex; Value, the typed getters and setters, the value flags, Ranges and the messages all
    /// refer to it. Reading a cell that does not exist gives null, false or 0; writing one creates
    /// it and the rows before it, so Count grows.
    /// A plain element starts with one row. A column (grid) element and a page controller start
    /// with none and get rows through Add. A paged element gets one page per PageAppend of its page
    /// controller: PageSize empty rows for a column, one row otherwise.
    /// Elements are made by the DataOperation's Add... methods.
    /// </summary>
    public class DataElement
    {
        /// <summary>
        /// The value and the state of one row of one page.
        /// </summary>
        private sealed class Cell
        {
            public string Value;
            public string SelectedListItem;
            public bool IsUserValue;
            public bool IsLoadedValue;
            public bool IsDefaultValue;
            public bool IsProcessed;
            public Dictionary<int, BPRange> Ranges;
            public List<DataElementError> Errors;
            public List<DataElementWarning> Warnings;
        }

        private readonly Key key;
        private readonly DataGroup dataGroup;
        private readonly bool isColumn;
        private readonly List<List<Cell>> pages = new List<List<Cell>>();
        private readonly List<DataElement> associatedElements = new List<DataElement>();
        private PageManager pageManager;
        private bool isPageController;
        private bool isControllerColumn;
        private int rowIndex;
        private DataElement associatedUOM;
        private DataElement associatedValue;
        private DataElement gridElement;
        private string associatedData;
        private DataElement predicate;
        private string predicateValue;
        private string internalListName;
        private string name;
        private readonly TypeDataElement typeDataElement;

        internal DataElement(Key key, DataGroup dataGroup, bool isColumn)
        {
            this.key = new Key(key);
            this.dataGroup = dataGroup;
            this.isColumn = isColumn;
            typeDataElement = new TypeDataElement(key.DataElementTypeID);
            InitializeRows();
        }

        #region Identity

        /// <summary>
        /// The element's own key: a caller that changes it changes the element's address.
        /// </summary>
        public Key Key
        {
            get { return key; }
        }

        /// <summary>
        /// The element type ID (1001xx...), the same as Key.DataElementTypeID.
        /// </summary>
        public int DataElementID
        {
            get { return key.DataElementTypeID; }
        }

        /// <summary>
        /// The value type name (a TypeValues constant), the type part of the key.
        /// </summary>
        public string Type
        {
            get { return key.Type; }
        }

        /// <summary>
        /// The element's type (its element type ID).
        /// </summary>
        public TypeDataElement TypeDataElement
        {
            get { return typeDataElement; }
        }

        /// <summary>
        /// The element's display name (its label), null when not given.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// The group the element belongs to.
        /// </summary>
        public DataGroup DataGroup
        {
            get { return dataGroup; }
        }

        #endregion Identity

        #region Layout: rows and pages

        /// <summary>
        /// True for a grid column: its rows are the grid's rows.
        /// </summary>
        public bool IsColumn
        {
            get { return isColumn; }
        }

        /// <summary>
        /// True when the element keeps one set of rows per page of its PageManager.
        /// </summary>
        public bool IsPaged
        {
            get { return pageManager != null && !isPageController && !isControllerColumn; }
        }

        /// <summary>
        /// True for the element that controls a PageManager; it has one row per page.
        /// </summary>
        public bool IsPageController
        {
            get { return isPageController; }
        }

        /// <summary>
        /// The page manager that pages this element, or that this element controls; null for an
        /// element without pages.
        /// </summary>
        public PageManager PageManager
        {
            get { return pageManager; }
        }

        /// <summary>
        /// Appends one page to the element's page manager: every managed element gets a new empty
        /// page. The page index is not moved, and a page controller gets no row (callers Add it).
        /// </summary>
        public void PageAppend()
        {
            if (pageManager == null)
            {
                throw new InvalidOperationException("Data element " + key.EncodedKey + " has no page manager.");
            }
            pageManager.AppendPage();
        }

        /// <summary>
        /// Number of rows on the current page.
        /// </summary>
        public int Count
        {
            get
            {
                List<Cell> rows = GetRows(false);
                return rows == null ? 0 : rows.Count;
            }
        }

        /// <summary>
        /// The current row. It may be set past Count; reading there gives no value, writing there
        /// adds the rows up to it.
        /// </summary>
        public int RowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }

        /// <summary>
        /// Appends one empty row on the current page. Associated elements (the other columns of a
        /// grid, the unit element) that have fewer rows are filled up to the new count; on a column
        /// of a grid whose lead is a column, so are the lead column and its other columns. RowIndex
        /// is not moved.
        /// </summary>
        public void Add()
        {
            List<Cell> rows = GetRows(true);
            rows.Add(new Cell());
            int count = rows.Count;
            foreach (DataElement de in associatedElements)
            {
                de.FillRows(count);
            }
            if (associatedUOM != null)
            {
                associatedUOM.FillRows(count);
            }
            if (gridElement != null && gridElement.isColumn && gridElement.Count < count)
            {
                gridElement.FillRows(count);
                foreach (DataElement de in gridElement.associatedElements)
                {
                    de.FillRows(count);
                }
            }
        }

        #endregion Layout: rows and pages

        #region Value of the current cell

        /// <summary>
        /// The value of the current cell as text (null when the cell is empty or does not exist).
        /// Numbers are kept in the invariant culture.
        /// </summary>
        public string Value
        {
            get
            {
                Cell cell = GetCell(false);
                return cell == null ? null : cell.Value;
            }
            set
            {
                // clearing the value of a cell that does not exist leaves the rows as they are
                Cell cell = GetCell(value != null);
                if (cell == null)
                {
                    return;
                }
                if (cell.Value != value)
                {
                    cell.SelectedListItem = null;
                }
                cell.Value = value;
            }
        }

        /// <summary>
        /// True when the current cell holds a value.
        /// </summary>
        public bool HasData
        {
            get { return !string.IsNullOrEmpty(Value); }
        }

        public void SetValue(double value)
        {
            Value = value.ToString("R", CultureInfo.InvariantCulture);
        }

        public void SetValue(long value)
        {
            Value = value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The current value as a whole number, null when empty or not a number. A decimal value
        /// is rounded.
        /// </summary>
        public long? GetValueLong()
        {
            string text = Value;
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            long l;
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
            {
                return l;
            }
            double? d = ParseDouble(text);
            if (d.HasValue && d.Value >= long.MinValue && d.Value <= long.MaxValue)
            {
                return (long)Math.Round(d.Value, MidpointRounding.AwayFromZero);
            }
            return null;
        }

        /// <summary>
        /// The current value as a number, null when empty or not a number.
        /// </summary>
        public double? GetValueDouble()
        {
            return ParseDouble(Value);
        }

        /// <summary>
        /// The value came from the user.
        /// </summary>
        public bool IsUserValue
        {
            get
            {
                Cell cell = GetCell(false);
                return cell != null && cell.IsUserValue;
            }
            set
            {
                // clearing a flag of a cell that does not exist leaves the rows as they are
                Cell cell = GetCell(value);
                if (cell != null)
                {
                    cell.IsUserValue = value;
                }
            }
        }

        /// <summary>
        /// The value was loaded from the step database.
        /// </summary>
        public bool IsLoadedValue
        {
            get
            {
                Cell cell = GetCell(false);
                return cell != null && cell.IsLoadedValue;
            }
            set
            {
                // clearing a flag of a cell that does not exist leaves the rows as they are
                Cell cell = GetCell(value);
                if (cell != null)
                {
                    cell.IsLoadedValue = value;
                }
            }
        }

        /// <summary>
        /// The value is a default.
        /// </summary>
        public bool IsDefaultValue
        {
            get
            {
                Cell cell = GetCell(false);
                return cell != null && cell.IsDefaultValue;
            }
            set
            {
                // clearing a flag of a cell that does not exist leaves the rows as they are
                Cell cell = GetCell(value);
                if (cell != null)
                {
                    cell.IsDefaultValue = value;
                }
            }
        }

        /// <summary>
        /// The save pass has written (or skipped) the value.
        /// </summary>
        public bool IsProcessed
        {
            get
            {
                Cell cell = GetCell(false);
                return cell != null && cell.IsProcessed;
            }
            set
            {
                // clearing a flag of a cell that does not exist leaves the rows as they are
                Cell cell = GetCell(value);
                if (cell != null)
                {
                    cell.IsProcessed = value;
                }
            }
        }

        /// <summary>
        /// The ranges of the current cell by range name ID.
        /// </summary>
        public Dictionary<int, BPRange> Ranges
        {
            get
            {
                Cell cell = GetCell(true);
                if (cell.Ranges == null)
                {
                    cell.Ranges = new Dictionary<int, BPRange>();
                }
                return cell.Ranges;
            }
        }

        #endregion Value of the current cell

        #region Associated elements

        /// <summary>
        /// For a grid's lead column: the other columns of the grid.
        /// </summary>
        public List<DataElement> AssociatedElements
        {
            get { return associatedElements; }
        }

        /// <summary>
        /// The unit element of a value element, or null.
        /// </summary>
        public DataElement AssociatedUOM
        {
            get { return associatedUOM; }
        }

        /// <summary>
        /// The value element a unit element (or a technical requirement) belongs to, or null.
        /// </summary>
        public DataElement AssociatedValue
        {
            get { return associatedValue; }
        }

        /// <summary>
        /// Configuration text of the element; for a unit element the unit type list name, e.g.
        /// "FlowRateList".
        /// </summary>
        public string AssociatedData
        {
            get { return associatedData; }
            set { associatedData = value; }
        }

        #endregion Associated elements

        #region List

        /// <summary>
        /// Name of the list the element selects from, or null for an element without a list.
        /// </summary>
        public string InternalListName
        {
            get { return internalListName; }
            set { internalListName = value; }
        }

        /// <summary>
        /// The display text of the selected list item of the current cell. Setting Value to
        /// another value clears it. When it is not set, an element without a list gives its Value,
        /// an element with a list null.
        /// </summary>
        public string SelectedListItem
        {
            get
            {
                Cell cell = GetCell(false);
                if (cell == null)
                {
                    return null;
                }
                if (cell.SelectedListItem != null || internalListName != null)
                {
                    return cell.SelectedListItem;
                }
                return cell.Value;
            }
            set { GetCell(true).SelectedListItem = value; }
        }

        #endregion List

        #region Predicates

        /// <summary>
        /// The element whose selection enables this one, or null.
        /// </summary>
        public DataElement Predicate
        {
            get { return predicate; }
        }

        /// <summary>
        /// True without a predicate. Otherwise the predicate's selected text (SelectedListItem) at
        /// this element's row, or at the predicate's own row when it has fewer rows, must equal the
        /// predicate value; with no predicate value set, the predicate must only hold a value.
        /// </summary>
        public bool IsPredicateSelected
        {
            get
            {
                if (predicate == null)
                {
                    return true;
                }
                int predicateRow = predicate.Count > rowIndex ? rowIndex : predicate.rowIndex;
                int saved = predicate.rowIndex;
                predicate.rowIndex = predicateRow;
                string selected = predicate.SelectedListItem;
                predicate.rowIndex = saved;
                if (predicateValue == null)
                {
                    return !string.IsNullOrEmpty(selected);
                }
                return predicateValue.Equals(selected);
            }
        }

        /// <summary>
        /// True when this element and every predicate up its chain are selected.
        /// </summary>
        public bool AllPredicatesSelected
        {
            get
            {
                DataElement de = this;
                while (de != null)
                {
                    if (!de.IsPredicateSelected)
                    {
                        return false;
                    }
                    de = de.predicate;
                }
                return true;
            }
        }

        /// <summary>
        /// Makes the element depend on a predicate element: it is selected when the predicate's
        /// selected text equals predicateValue (or, for null, when the predicate holds any value).
        /// </summary>
        public void SetPredicate(DataElement predicate, string predicateValue)
        {
            this.predicate = predicate;
            this.predicateValue = predicateValue;
        }

        #endregion Predicates

        #region Messages

        public int ErrorMessages_Count()
        {
            Cell cell = GetCell(false);
            return cell == null || cell.Errors == null ? 0 : cell.Errors.Count;
        }

        /// <summary>
        /// The validation errors of the current cell.
        /// </summary>
        public IEnumerable<DataElementError> ErrorMessages_Messages()
        {
            Cell cell = GetCell(false);
            return cell == null || cell.Errors == null ? new List<DataElementError>() : new List<DataElementError>(cell.Errors);
        }

        /// <summary>
        /// Adds a validation error to the current cell.
        /// </summary>
        public void ErrorMessages_Add(DataElementError error)
        {
            Cell cell = GetCell(true);
            if (cell.Errors == null)
            {
                cell.Errors = new List<DataElementError>();
            }
            cell.Errors.Add(error);
        }

        public int WarningMessages_Count()
        {
            Cell cell = GetCell(false);
            return cell == null || cell.Warnings == null ? 0 : cell.Warnings.Count;
        }

        /// <summary>
        /// The validation warnings of the current cell.
        /// </summary>
        public IEnumerable<DataElementWarning> WarningMessages_Messages()
        {
            Cell cell = GetCell(false);
            return cell == null || cell.Warnings == null ? new List<DataElementWarning>() : new List<DataElementWarning>(cell.Warnings);
        }

        /// <summary>
        /// Adds a validation warning to the current cell.
        /// </summary>
        public void WarningMessages_Add(DataElementWarning warning)
        {
            Cell cell = GetCell(true);
            if (cell.Warnings == null)
            {
                cell.Warnings = new List<DataElementWarning>();
            }
            cell.Warnings.Add(warning);
        }

        #endregion Messages

        #region Building (DataOperation, PageManager)

        internal void SetPageManager(PageManager manager, bool controller)
        {
            pageManager = manager;
            isPageController = controller;
            InitializeRows();
        }

        /// <summary>
        /// Makes the element a column of the page controller's grid: like the controller, it has
        /// one row per page and reports the controller's page manager.
        /// </summary>
        internal void SetControllerGrid(PageManager manager)
        {
            pageManager = manager;
            isControllerColumn = true;
        }

        internal void SetUnit(DataElement unitElement)
        {
            associatedUOM = unitElement;
            unitElement.associatedValue = this;
        }

        /// <summary>
        /// Makes the element a column of the grid whose lead column is gridElement.
        /// </summary>
        internal void SetGridElement(DataElement grid)
        {
            gridElement = grid;
        }

        internal void SetAssociatedValue(DataElement valueElement)
        {
            associatedValue = valueElement;
        }

        /// <summary>
        /// Gives a paged element the pages up to pageCount, each with PageSize empty rows for a
        /// column and one row otherwise.
        /// </summary>
        internal void EnsurePages(int pageCount)
        {
            while (pages.Count < pageCount)
            {
                List<Cell> rows = new List<Cell>();
                int rowCount = isColumn ? pageManager.PageSize : 1;
                for (int i = 0; i < rowCount; i++)
                {
                    rows.Add(new Cell());
                }
                pages.Add(rows);
            }
        }

        #endregion Building (DataOperation, PageManager)

        #region Storage

        private int CurrentPage
        {
            get { return IsPaged ? pageManager.PageIndex : 0; }
        }

        /// <summary>
        /// The rows of the current page; created when asked to (an unpaged element's single page
        /// starts with one row, unless it is a column or a page controller).
        /// </summary>
        private List<Cell> GetRows(bool create)
        {
            int page = CurrentPage;
            if (page < 0 || page >= pages.Count)
            {
                if (!create)
                {
                    return null;
                }
                while (pages.Count <= page)
                {
                    pages.Add(new List<Cell>());
                }
            }
            return pages[page];
        }

        private Cell GetCell(bool create)
        {
            List<Cell> rows = GetRows(create);
            if (rows == null)
            {
                return null;
            }
            if (rowIndex < 0 || rowIndex >= rows.Count)
            {
                if (!create)
                {
                    return null;
                }
                while (rows.Count <= rowIndex)
                {
                    rows.Add(new Cell());
                }
            }
            return rows[rowIndex];
        }

        /// <summary>
        /// Adds empty rows on the current page up to count.
        /// </summary>
        private void FillRows(int count)
        {
            List<Cell> rows = GetRows(true);
            while (rows.Count < count)
            {
                rows.Add(new Cell());
            }
        }

        /// <summary>
        /// Initial storage: a paged element gets the pages its manager has so far; any other
        /// element one page, with one row unless it is a column or a page controller.
        /// </summary>
        private void InitializeRows()
        {
            pages.Clear();
            if (IsPaged)
            {
                EnsurePages(pageManager.PageCount);
                return;
            }
            List<Cell> rows = new List<Cell>();
            if (!isColumn && !isPageController)
            {
                rows.Add(new Cell());
            }
            pages.Add(rows);
        }

        private static double? ParseDouble(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            double d;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return d;
            }
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
            {
                return d;
            }
            return null;
        }

        #endregion Storage
    }
}
