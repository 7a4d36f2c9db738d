//+===========================================================================
// FILE DESCRIPTION:  PageManager
//                    pages of a group of data elements, selected together.
//===========================================================================+
namespace BelneLia.BatchPlus.Types
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Keeps the pages of a set of managed elements: each managed element holds one set of rows
    /// per page, and PageIndex selects the page they all read and write. The manager element (page
    /// controller) has one row per page. Made by DataOperation.AddPageController.
    /// </summary>
    public class PageManager
    {
        private readonly int pageSize;
        private readonly List<DataElement> managedElements = new List<DataElement>();
        private readonly Stack<int[]> savedIndexes = new Stack<int[]>();
        private DataElement managerElement;
        private int pageIndex;
        private int pageCount;

        internal PageManager(int pageSize)
        {
            this.pageSize = pageSize;
        }

        /// <summary>
        /// The page the managed elements refer to. The page controller and the columns of its grid
        /// have one row per page, so their current row moves to the page.
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
            set
            {
                pageIndex = value;
                if (managerElement != null)
                {
                    managerElement.RowIndex = value;
                    foreach (DataElement de in managerElement.AssociatedElements)
                    {
                        de.RowIndex = value;
                    }
                }
            }
        }

        /// <summary>
        /// Number of pages appended so far.
        /// </summary>
        public int PageCount
        {
            get { return pageCount; }
        }

        /// <summary>
        /// Number of rows of a managed column on each page.
        /// </summary>
        public int PageSize
        {
            get { return pageSize; }
        }

        /// <summary>
        /// The page controller.
        /// </summary>
        public DataElement ManagerElement
        {
            get { return managerElement; }
        }

        /// <summary>
        /// The paged elements.
        /// </summary>
        public ReadOnlyCollection<DataElement> ManagedElements
        {
            get { return managedElements.AsReadOnly(); }
        }

        /// <summary>
        /// Saves the page index and the row indexes of the manager and managed elements, to be
        /// restored by PopIndexes.
        /// </summary>
        public void PushIndexes()
        {
            int[] indexes = new int[managedElements.Count + 2];
            indexes[0] = pageIndex;
            indexes[1] = managerElement == null ? 0 : managerElement.RowIndex;
            for (int i = 0; i < managedElements.Count; i++)
            {
                indexes[i + 2] = managedElements[i].RowIndex;
            }
            savedIndexes.Push(indexes);
        }

        /// <summary>
        /// Restores the indexes saved by the last PushIndexes; does nothing when none are saved.
        /// </summary>
        public void PopIndexes()
        {
            if (savedIndexes.Count == 0)
            {
                return;
            }
            int[] indexes = savedIndexes.Pop();
            pageIndex = indexes[0];
            if (managerElement != null)
            {
                managerElement.RowIndex = indexes[1];
            }
            for (int i = 0; i < managedElements.Count && i + 2 < indexes.Length; i++)
            {
                managedElements[i].RowIndex = indexes[i + 2];
            }
        }

        internal void SetManagerElement(DataElement controller)
        {
            managerElement = controller;
            controller.SetPageManager(this, true);
        }

        internal void AddManagedElement(DataElement de)
        {
            managedElements.Add(de);
            de.SetPageManager(this, false);
        }

        /// <summary>
        /// Adds a page: every managed element gets its empty rows for it.
        /// </summary>
        internal void AppendPage()
        {
            pageCount++;
            foreach (DataElement de in managedElements)
            {
                de.EnsurePages(pageCount);
            }
        }
    }
}
