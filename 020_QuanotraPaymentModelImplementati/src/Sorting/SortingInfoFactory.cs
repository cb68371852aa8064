/*
 * Groups element ids by integer sorting index and serializes that grouping. AddElementId creates
 * an index's list on first use, and RemoveElementId drops the index once its list is empty.
 * GetSortingIndexes returns the indexes from highest to lowest. SortingInfoFactory creates empty
 * instances and converts them to and from JSON.
 */
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Sorting;
using Quanotra.Payment.Model.Sorting.Factories;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Payment.Model.Implementation.Sorting
{
    class SortingInfo : ISortingInfo
    {
        public SortingInfo()
        {
            this.ElementsIds = new Dictionary<int, List<string>>();
        }

        public void AddElementId(int sortingIndex, string elementId)
        {
            if (!this.ElementsIds.Keys.Contains(sortingIndex)) { this.ElementsIds.Add(sortingIndex, new List<string>()); }

            this.ElementsIds[sortingIndex].Add(elementId);
        }

        /// <summary>
        /// Removes one occurrence of the id. An unknown index throws KeyNotFoundException.
        /// </summary>
        public void RemoveElementId(int sortingIndex, string elementId)
        {
            this.ElementsIds[sortingIndex].Remove(elementId);

            if (this.ElementsIds[sortingIndex].Count == 0)
            {
                this.ElementsIds.Remove(sortingIndex);
            }
        }

        public IEnumerable<string> GetElementsIds(int sortingIndex)
        {
            return this.ElementsIds[sortingIndex];
        }

        public IEnumerable<int> GetSortingIndexes()
        {
            // Keys {1, 5, 3} yield [5, 3, 1]; the result is a new list, so later additions do not
            // change it.
            return this.ElementsIds.Keys.ToList().OrderByDescending<int, int>(key => key).ToList();
        }

        public IDictionary<int, List<string>> ElementsIds { get; }
    }

    class SortingInfoFactory : ISortingInfoFactory, IJsonSerializable<ISortingInfo>
    {
        public ISortingInfo Create()
        {
            return new SortingInfo();
        }

        /// <summary>
        /// The property has no setter, so Json.NET fills the dictionary the constructor created;
        /// JSON object keys such as "5" are parsed back into ints.
        /// </summary>
        public ISortingInfo CreateFromJson(string sortingInfoJson)
        {
            return JsonConvert.DeserializeObject<SortingInfo>(sortingInfoJson);
        }

        public string ExportToJson(ISortingInfo sortingInfo)
        {
            return JsonConvert.SerializeObject(sortingInfo, Formatting.None);
        }
    }
}
