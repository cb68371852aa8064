/*
 * Keeps an ordered list of element ids for one folder in a sorting.json file in the store and
 * pages through that list. The sorting info is loaded on first use, or created and written if the
 * file is missing. It is then cached for the life of the instance. Additions and removals go to
 * the cached object, and in this class only Save writes the file back after that first load.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Sorting;
using Quanotra.Payment.Model.Sorting.Factories;
using Quanotra.Payment.Storage.Store;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Payment.Engine.Utils
{
    internal class SortedFolder
    {
        private readonly IStore Store;
        private readonly String FolderPath;

        /// <summary>
        /// Null until the first GetSortingInfo call and never reloaded after that, so later changes
        /// made to the file by other instances are not seen.
        /// </summary>
        private ISortingInfo SortingInfo;

        public SortedFolder(IStore store, String folderPath)
        {
            this.Store = store;
            this.FolderPath = folderPath;
        }

        /// <summary>
        /// Skips ignoreNumber ids across the buckets, in GetSortingIndexes order, and returns up to
        /// elementsNumber of them; -1 means all the rest. E.g. buckets of 3, 4 and 5 ids, with
        /// ignore 5 and count 4: resultLastIndex is min(4, 12-5)=4. Bucket two brings the count to
        /// 7, so its last 2 ids start the result. Bucket three reaches 12, which is at least 9, so
        /// all 5 of its ids are added and the loop stops. Take(4) then trims the result to 4.
        /// </summary>
        public IEnumerable<String> GetElementsIds(IUserConfig config, Int32 ignoreNumber, Int32 elementsNumber)
        {
            var result = new List<String>().AsEnumerable();

            var sortingInfo = this.GetSortingInfo(config);
            var totalCount = sortingInfo.GetSortingIndexes().Sum(index => sortingInfo.GetElementsIds(index).Count());

            // If ignoreNumber exceeds the total, this is negative, no bucket starts the result,
            // and Take returns an empty list.
            var resultLastIndex = Math.Min(elementsNumber == -1 ? totalCount : elementsNumber, totalCount - ignoreNumber);

            var sortingIndexes = sortingInfo.GetSortingIndexes();
            var currentIndex = 0;
            var initialized = false;
            for (var i = 0; i < sortingIndexes.Count(); i++)
            {
                var elementIds = sortingInfo.GetElementsIds(sortingIndexes.ElementAt(i));
                currentIndex += elementIds.Count();
                if (currentIndex >= ignoreNumber && !initialized)
                {
                    // Keeps only the ids past the skip point, which are the last currentIndex -
                    // ignoreNumber ids of this bucket.
                    result = result.Concat(elementIds.Skip(elementIds.Count() - (currentIndex - ignoreNumber)));

                    initialized = true;
                }
                else if (initialized && currentIndex < ignoreNumber + resultLastIndex)
                {
                    result = result.Concat(elementIds);
                }
                else if (initialized && currentIndex >= ignoreNumber + resultLastIndex)
                {
                    result = result.Concat(elementIds);
                    break;
                }
            }

            return result.Take(resultLastIndex).ToList();
        }

        public void AddElementId(IUserConfig config, Int32 sortingIndex, String elementId)
        {
            this.GetSortingInfo(config).AddElementId(sortingIndex, elementId);
        }

        public void RemoveElementId(IUserConfig config, Int32 sortingIndex, String elementId)
        {
            this.GetSortingInfo(config).RemoveElementId(sortingIndex, elementId);
        }

        public void Save(IUserConfig config)
        {
            var factory = Base.InterfaceProvider.Provide<ISortingInfoFactory>();
            this.Store.WriteFile(config, this.GetSortingInfoPath(), factory.ExportToJson(this.GetSortingInfo(config)).ToUTF8Bytes());
        }

        private ISortingInfo GetSortingInfo(IUserConfig config)
        {
            if (this.SortingInfo == null)
            {
                var sortingInfoPath = this.GetSortingInfoPath();
                var factory = Base.InterfaceProvider.Provide<ISortingInfoFactory>();
                if (!this.Store.FileDoesExist(config, sortingInfoPath))
                {
                    var sortingInfo = factory.Create();
                    this.Store.WriteFile(config, sortingInfoPath, factory.ExportToJson(sortingInfo).ToUTF8Bytes());

                    this.SortingInfo = sortingInfo;
                }
                else
                {
                    this.SortingInfo = factory.CreateFromJson(this.Store.GetFileContent(config, sortingInfoPath).Content.ToUTF8String());
                }
            }

            return this.SortingInfo;
        }

        private String GetSortingInfoPath()
        {
            var fileSystem = Base.InterfaceProvider.Provide<Storage.File.IFileSystem>();
            return fileSystem.CombinePath(new[] { this.FolderPath, "sorting.json" });
        }
    }
}
