//+===========================================================================
// FILE DESCRIPTION:  DataOperation
//                    the data of one unit operation instance: its groups and
//                    data elements.
//===========================================================================+
namespace BelneLia.BatchPlus.Types
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using BelneLia.BatchPlus.Operations.Configuration;

    /// <summary>
    /// The data elements of one operation instance, by key and by group. DataElements is keyed
    /// by Key.EncodedKeySegmentType of each element (equal to its EncodedKey, because element keys
    /// have no sequence number or subgroup index). Groups are made as their first element is added.
    /// <example>
    /// <code>
    /// DataOperation dop = new DataOperation(22, 7, 1, locations);
    /// // plain value with its unit
    /// DataElement temp = dop.AddDataElement(new Key("double", 22, 0, 200004, 100098));
    /// dop.AddUnitElement(temp, "TemperatureList");
    /// // grid: lead column and a second column
    /// DataElement equipment = dop.AddColumnElement(new Key("long", 22, 0, 200004, 100041), null);
    /// DataElement amount = dop.AddColumnElement(new Key("double", 22, 0, 200004, 100829), equipment);
    /// dop.AddUnitElement(amount, "AmountList");
    /// // pages: controller, a paged column and a paged single value
    /// DataElement layers = dop.AddPageController(new Key("long", 22, 0, 200096, 100925), 10);
    /// DataElement component = dop.AddPagedElement(new Key("string", 22, 0, 200096, 100785), layers, true);
    /// DataElement name = dop.AddPagedElement(new Key("string", 22, 0, 200096, 100043), layers, false);
    /// </code>
    /// </example>
    /// </summary>
    public class DataOperation
    {
        private readonly int operationID;
        private readonly int operationsInstanceID;
        private readonly long stepID;
        private readonly ABPDProjectNamesLocations abpdProjectNamesLocations;
        private readonly Dictionary<ulong, DataElement> dataElements = new Dictionary<ulong, DataElement>();
        private readonly List<DataGroup> dataGroups = new List<DataGroup>();
        private readonly Dictionary<ulong, DataGroup> dataGroupsByKey = new Dictionary<ulong, DataGroup>();

        /// <param name="operationID">The operation type ID.</param>
        /// <param name="operationsInstanceID">The OperationID of the instance's row in the step database.</param>
        /// <param name="stepID">The step the operation belongs to.</param>
        /// <param name="abpdProjectNamesLocations">The project's database files.</param>
        public DataOperation(int operationID, int operationsInstanceID, long stepID, ABPDProjectNamesLocations abpdProjectNamesLocations)
        {
            this.operationID = operationID;
            this.operationsInstanceID = operationsInstanceID;
            this.stepID = stepID;
            this.abpdProjectNamesLocations = abpdProjectNamesLocations;
        }

        /// <summary>
        /// The operation type ID.
        /// </summary>
        public int OperationID
        {
            get { return operationID; }
        }

        /// <summary>
        /// The OperationID of the instance's row in the step database.
        /// </summary>
        public int OperationsInstanceID
        {
            get { return operationsInstanceID; }
        }

        public long StepID
        {
            get { return stepID; }
        }

        public ABPDProjectNamesLocations ABPDProjectNamesLocations
        {
            get { return abpdProjectNamesLocations; }
        }

        /// <summary>
        /// Every element, by its Key.EncodedKeySegmentType.
        /// </summary>
        public Dictionary<UInt64, DataElement> DataElements
        {
            get { return dataElements; }
        }

        /// <summary>
        /// The groups in the order they were made.
        /// </summary>
        public ReadOnlyCollection<DataGroup> DataGroups
        {
            get { return dataGroups.AsReadOnly(); }
        }

        /// <summary>
        /// The concise key of each group, in group order; new Key(conciseKey) gives the group's
        /// operation type, group type and group index.
        /// </summary>
        public List<UInt64> DataGroupsConciseKeysList
        {
            get
            {
                List<UInt64> keys = new List<UInt64>();
                foreach (DataGroup dg in dataGroups)
                {
                    keys.Add(dg.ConciseKey);
                }
                return keys;
            }
        }

        /// <summary>
        /// A new list of the elements of one group, in the order they were added; empty for an
        /// unknown group. Column elements are left out unless includeColumns, paged ones unless
        /// includePaged.
        /// </summary>
        public List<DataElement> GetDataElementsByGroup(int groupTypeID, int groupIndex, bool includeColumns, bool includePaged)
        {
            List<DataElement> list = new List<DataElement>();
            DataGroup dg;
            if (dataGroupsByKey.TryGetValue(GroupKey(groupTypeID, groupIndex), out dg))
            {
                foreach (DataElement de in dg.DataElements)
                {
                    if ((!de.IsColumn || includeColumns) && (!de.IsPaged || includePaged))
                    {
                        list.Add(de);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// The unit element of a value element: its AssociatedUOM, or else the element under the
        /// same key with type "uom"; null when there is none.
        /// </summary>
        public DataElement GetAssociatedUOMElement(DataElement de)
        {
            if (de == null)
            {
                return null;
            }
            if (de.AssociatedUOM != null)
            {
                return de.AssociatedUOM;
            }
            Key unitKey = new Key(de.Key);
            unitKey.Type = TypeValues.UOM;
            DataElement unit;
            if (unitKey.EncodedKeySegmentType != de.Key.EncodedKeySegmentType
                && dataElements.TryGetValue(unitKey.EncodedKeySegmentType, out unit))
            {
                return unit;
            }
            return null;
        }

        #region Building

        /// <summary>
        /// Adds a plain element (one value) to the group its key names.
        /// </summary>
        public DataElement AddDataElement(Key key)
        {
            DataElement de = CreateElement(key, false);
            Register(de);
            return de;
        }

        /// <summary>
        /// Adds a grid column. With gridElement null it is the lead column of a new grid; otherwise
        /// it joins gridElement's AssociatedElements and, when gridElement is paged, the same pages;
        /// a column of a page controller has, like the controller, one row per page.
        /// </summary>
        public DataElement AddColumnElement(Key key, DataElement gridElement)
        {
            DataElement de = CreateElement(key, true);
            if (gridElement != null)
            {
                if (gridElement.IsPaged)
                {
                    gridElement.PageManager.AddManagedElement(de);
                }
                else if (gridElement.IsPageController)
                {
                    de.SetControllerGrid(gridElement.PageManager);
                }
                gridElement.AssociatedElements.Add(de);
                de.SetGridElement(gridElement);
            }
            Register(de);
            return de;
        }

        /// <summary>
        /// Adds a page controller and makes its page manager (the controller's PageManager).
        /// The controller has one row per page; pageSize is the row count of a paged column's page.
        /// </summary>
        public DataElement AddPageController(Key key, int pageSize)
        {
            DataElement de = CreateElement(key, false);
            PageManager pm = new PageManager(pageSize);
            pm.SetManagerElement(de);
            Register(de);
            return de;
        }

        /// <summary>
        /// Adds an element paged by the page controller's manager: a column (PageSize rows a page)
        /// or a single value per page.
        /// </summary>
        public DataElement AddPagedElement(Key key, DataElement pageController, bool isColumn)
        {
            DataElement de = CreateElement(key, isColumn);
            pageController.PageManager.AddManagedElement(de);
            Register(de);
            return de;
        }

        /// <summary>
        /// Adds the unit element of a value element: the same key with type "uom", laid out like
        /// the value (column of the same grid, same pages). associatedData names the unit type
        /// list, e.g. "FlowRateList".
        /// </summary>
        public DataElement AddUnitElement(DataElement valueElement, string associatedData)
        {
            Key unitKey = new Key(valueElement.Key);
            unitKey.Type = TypeValues.UOM;
            DataElement de = CreateElement(unitKey, valueElement.IsColumn);
            de.AssociatedData = associatedData;
            if (valueElement.IsPaged)
            {
                valueElement.PageManager.AddManagedElement(de);
            }
            // a unit of a grid column is a column of the same grid
            foreach (DataElement grid in dataElements.Values)
            {
                if (grid.AssociatedElements.Contains(valueElement))
                {
                    grid.AssociatedElements.Add(de);
                    de.SetGridElement(grid);
                    break;
                }
            }
            valueElement.SetUnit(de);
            Register(de);
            return de;
        }

        /// <summary>
        /// Links a technical requirement element to the value element it is about.
        /// </summary>
        public void SetAssociatedValue(DataElement de, DataElement valueElement)
        {
            de.SetAssociatedValue(valueElement);
        }

        private DataElement CreateElement(Key key, bool isColumn)
        {
            return new DataElement(key, GetOrAddGroup(key), isColumn);
        }

        private void Register(DataElement de)
        {
            dataElements.Add(de.Key.EncodedKeySegmentType, de);
            de.DataGroup.Add(de);
        }

        private DataGroup GetOrAddGroup(Key key)
        {
            ulong groupKey = GroupKey(key.GroupTypeID, key.GroupIndex);
            DataGroup dg;
            if (!dataGroupsByKey.TryGetValue(groupKey, out dg))
            {
                dg = new DataGroup(operationID, key.GroupTypeID, key.GroupIndex);
                dataGroupsByKey.Add(groupKey, dg);
                dataGroups.Add(dg);
            }
            return dg;
        }

        private ulong GroupKey(int groupTypeID, int groupIndex)
        {
            return new Key(0, operationID, groupIndex, groupTypeID, 0).EncodedGroupKey;
        }

        #endregion Building
    }
}
