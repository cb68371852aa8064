/*
 * Tracks which applications, identified by their configured URL, subscribe to each flux type, and
 * turns flux events into non-blocking responses addressed to them. Subscribe and Unsubscribe
 * update a single FluxInfo registry. GenerateFluxEvents fans one event out to each subscriber
 * except the application whose command raised it. GenerateUnsubscriptionFluxEvents builds one
 * notice per current subscription across all flux types. Dispose empties the registry.
 */
using System;
using System.Collections.Generic;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Exceptions;
using Quanotra.Payment.Api.Implementation.Responses;
using Quanotra.Payment.Api.Implementation.Responses.Types;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Api.Responses.Types;
using Quanotra.Payment.Base.Config;

namespace Quanotra.Payment.Api.Implementation.Fluxes
{
    internal sealed class FluxesManager : IDisposable
    {
        public FluxesManager()
        {
            this.Info = new FluxInfo();
        }

        public void Subscribe(IUserConfig config, FluxTypes flux)
        {
            this.Info.AddUrl(flux, config.Url);
        }

        public void Unsubscribe(IUserConfig config, FluxTypes flux)
        {
            this.Info.RemoveUrl(flux, config.Url);
        }

        public IEnumerable<IApiResponse> GenerateFluxEvents(IFluxEvent evt)
        {
            List<IApiResponse> apiResponses = new List<IApiResponse>();

            var  subscribers = this.Info.GetSubscribers(evt.Type);

            foreach (string url in subscribers)
            {
                // Skips the originating application. For example, with subscribers A and B and a
                // command sent from A, only B gets a response.
                if (evt.Command.UserConfig.Url != url) // Not the same application that initiated the command related to the flux
                {
                    // The response is non-blocking and tagged with the originating command's
                    // identification.
                    apiResponses.Add(new ApiResponse(url, false, new FluxResponse(evt.Command.Identification, evt)));
                }
            }

            return apiResponses;
        }

        public IEnumerable<IApiResponse> GenerateUnsubscriptionFluxEvents()
        {
            List<IApiResponse> apiResponses = new List<IApiResponse>();

            // A URL subscribed to two flux types gets two notices, one for each type.
            foreach (FluxTypes type in Enum.GetValues(typeof(FluxTypes)))
            {
                foreach (string url in this.Info.GetSubscribers(type))
                {
                    // No command is behind an unsubscription, so the notice carries Guid.Empty as
                    // its command id and an event that holds only the flux type.
                    FluxResponse response = new FluxResponse(Guid.Empty, new UnsubscribedFluxEvent(type));
                    apiResponses.Add(new ApiResponse(url, false, response));
                }
            }

            return apiResponses;
        }

        public void Dispose()
        {
            this.Info.Dispose();
        }

        private readonly FluxInfo Info;
    }
}
