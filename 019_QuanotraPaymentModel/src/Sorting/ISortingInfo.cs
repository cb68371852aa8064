/*
 * Groups string element ids under integer sorting indexes. Unlike the other model interfaces it
 * can be changed after creation.
 */
using System.Collections.Generic;

namespace Quanotra.Payment.Model.Sorting
{
    public interface ISortingInfo
    {
        void AddElementId(int sortingIndex, string elementId);

        /// <summary>
        /// Both the index and the id are needed, because an id is removed from one group only.
        /// </summary>
        void RemoveElementId(int sortingIndex, string elementId);

        IEnumerable<string> GetElementsIds(int sortingIndex);

        IEnumerable<int> GetSortingIndexes();
    }
}
