/*
 * Tracks a named paging position over a list of data elements and keeps it registered in a parent
 * DataOperation's dictionary of page managers. Setting PageIndex recomputes PageOffset from
 * PageSize, so PageSize should be set first. PushIndexes and PopIndexes save and restore the index
 * of every manager on the parent through one shared array, matching values by enumeration
 * position.
 */
using System;
using System.Collections.Generic;

namespace BelneLia.BatchPlus.Types
{
    [Serializable()]
    public class PageManager
    {
        public List<DataElement> ManagedElements { get; set; }
        public DataElement ManagerElement { get; set; }

        public DataOperation parentDOP { get; set; }
        
        public string Name { get; set; }

        private int nPageIndex;
        public int PageIndex
        {
            get
            {
                return nPageIndex;
            }
            set
            {
                nPageIndex = value;
                // The offset is computed only here, so changing PageSize afterwards leaves it
                // stale; index 3 with size 20 gives offset 60.
                PageOffset = nPageIndex * PageSize;
            }
        }
        
        public int PageCount { get; set; }
        public int PageSize { get; set; }
        public int PageOffset { get; set; }

        public PageManager(string sName, DataOperation dop)
        {
            ManagedElements = new List<DataElement>();
            parentDOP = dop;
            Name = sName;
        }

        public void PushIndexes()
        {
            int i = 0;
            parentDOP.anPageManagerIndexes = new int[parentDOP.dyPageManagers.Count];
            foreach (PageManager pgMgr in parentDOP.dyPageManagers.Values)
            {
                parentDOP.anPageManagerIndexes[i++] = pgMgr.PageIndex;
            }
        }

        /// <summary>
        /// Requires the same managers, in the same order, as at the last PushIndexes.
        /// </summary>
        public void PopIndexes()
        {
            int i = 0;
            foreach (PageManager pgMgr in parentDOP.dyPageManagers.Values)
            {
                pgMgr.PageIndex = parentDOP.anPageManagerIndexes[i++];
            }                
        }

        /// <summary>
        /// Returns the registered manager for this name, creating and registering one on first
        /// request.
        /// </summary>
        private PageManager GetPageManager(string sName)
        {
            if (parentDOP.dyPageManagers.ContainsKey(sName))
            {
                return parentDOP.dyPageManagers[sName];
            }
            PageManager pgMgr = new PageManager(sName, parentDOP);
            parentDOP.dyPageManagers.Add(sName, pgMgr);
            return pgMgr;
        }

        public void RemovePageManager()
        {
            if (parentDOP.dyPageManagers.ContainsKey(Name))
            {
                PageManager pgMgr = parentDOP.dyPageManagers[Name];
                parentDOP.dyPageManagers.Remove(Name);
                // Clears the element list of the removed instance.
                pgMgr.ManagedElements.Clear();
            }
        }
    }
}
