/*
 * Keeps, for every flux type, a list of subscriber URLs without duplicates. The constructor adds
 * one empty list per defined FluxTypes value, so adding, removing or reading for any of those
 * values finds its key.
 */
using System;
using System.Collections.Generic;
using Quanotra.Payment.Api.Responses;

namespace Quanotra.Payment.Api.Implementation.Fluxes
{
    internal sealed class FluxInfo : IDisposable
    {
        private readonly Dictionary<FluxTypes, List<String>> Urls;

        public FluxInfo()
        {
            this.Urls = new Dictionary<FluxTypes, List<string>>();

            foreach (FluxTypes type in Enum.GetValues(typeof(FluxTypes)))
            {
                this.Urls.Add(type, new List<String>());
            }
        }

        public void AddUrl(FluxTypes fluxType, String url)
        {
            // The Contains check keeps each URL at most once per flux type, so subscribing twice
            // has the same effect as subscribing once.
            if (!this.Urls[fluxType].Contains(url))
            {
                this.Urls[fluxType].Add(url);
            }
        }

        public void RemoveUrl(FluxTypes fluxType, String url)
        {
            // Removing a URL that is not subscribed does nothing.
            if (this.Urls[fluxType].Contains(url))
            {
                this.Urls[fluxType].Remove(url);
            }
        }

        public IEnumerable<String> GetSubscribers(FluxTypes fluxType)
        {
            // Returns the stored list itself rather than a copy, so later AddUrl or RemoveUrl
            // calls show up in it.
            return this.Urls[fluxType];
        }

        public void Dispose()
        {
            this.Urls.Clear();
        }
    }
}
