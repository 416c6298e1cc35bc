// Stand-in for the backend services that answer the map view API's queries over the bus: areas,
// area types, devices, device types, event types, command types, states, state types, threat
// levels, access events and credential holder images. Each answer filters data.json's records on
// the request's own fields (null: no filter) and pages by the request's cursor and limit.
using System;
using System.Linq;
using System.Threading.Tasks;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Areas;
using Ixdalin.MessageBroker.Contracts.RequestResponse.AreaTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.CardHolderImages;
using Ixdalin.MessageBroker.Contracts.RequestResponse.CommandTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Devices;
using Ixdalin.MessageBroker.Contracts.RequestResponse.DeviceTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Events;
using Ixdalin.MessageBroker.Contracts.RequestResponse.EventTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.States;
using Ixdalin.MessageBroker.Contracts.RequestResponse.StateTypes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.ThreatLevels;
using MassTransit;

namespace BackendStandIn
{
    public class CatalogConsumer :
        IConsumer<IAreasRequest>,
        IConsumer<IAreaTypesRequest>,
        IConsumer<IDevicesRequest>,
        IConsumer<IDeviceTypesRequest>,
        IConsumer<IEventTypesRequest>,
        IConsumer<ICommandTypesRequest>,
        IConsumer<IStatesRequest>,
        IConsumer<IStateTypesRequest>,
        IConsumer<IThreatLevelsRequest>,
        IConsumer<IEventsRequest>,
        IConsumer<ICredentialHolderImageRequest>
    {
        private readonly DataStore _data;

        public CatalogConsumer(DataStore data)
        {
            _data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public Task Consume(ConsumeContext<IAreasRequest> context)
        {
            var r = context.Message;
            var (items, paging) = Query.Page(_data.Areas.Where(a =>
                Query.Is(r.AreaId, a.Id) && Query.Is(r.DomainId, a.DomainId) && Query.Is(r.AreaTypeId, a.AreaTypeId)), r.PagingRequest);
            return context.RespondAsync<IAreasResponse>(new { Areas = items, PagingResponse = paging });
        }

        public Task Consume(ConsumeContext<IAreaTypesRequest> context)
        {
            var r = context.Message;
            var items = _data.AreaTypes.Where(t => Query.Is(r.DomainId, t.DomainId)).ToList();
            return context.RespondAsync<IAreaTypesResponse>(new { AreaTypes = items });
        }

        public Task Consume(ConsumeContext<IDevicesRequest> context)
        {
            // OnlyIntegration is not filtered on: the data has no integration devices.
            var r = context.Message;
            var (items, paging) = Query.Page(_data.Devices.Where(d =>
                Query.Is(r.DeviceId, d.Id) && Query.Is(r.DomainId, d.DomainId)
                && Query.Contains(r.DeviceName, d.Name) && Query.Is(r.DeviceTypeId, d.DeviceTypeId)), r.PagingRequest);
            return context.RespondAsync<IDevicesResponse>(new { Devices = items, PagingResponse = paging });
        }

        public Task Consume(ConsumeContext<IDeviceTypesRequest> context)
        {
            var r = context.Message;
            var (items, _) = Query.Page(_data.DeviceTypes.Where(t =>
                Query.Is(r.DomainId, t.DomainId) && Query.Is(r.DeviceTypeId, t.Id)
                && Query.Is(r.DeviceFamily, t.DeviceFamily) && Query.In(r.Tag, t.Tags)), r.PagingRequest);
            return context.RespondAsync<IDeviceTypesResponse>(new { DeviceTypes = items });
        }

        public Task Consume(ConsumeContext<IEventTypesRequest> context)
        {
            var r = context.Message;
            var (items, paging) = Query.Page(_data.EventTypes.Where(t =>
                Query.Is(r.DomainId, t.DomainId) && Query.Is(r.EventTypeId, t.Id) && Query.Contains(r.Name, t.Name)
                && Query.In(r.Category, t.Categories) && Query.In(r.Tag, t.Tags)), r.PagingRequest);
            return context.RespondAsync<IEventTypesResponse>(new { EventTypes = items, PagingResponse = paging });
        }

        public Task Consume(ConsumeContext<ICommandTypesRequest> context)
        {
            var r = context.Message;
            var (items, paging) = Query.Page(_data.CommandTypes.Where(t =>
                Query.Is(r.DomainId, t.DomainId) && Query.Is(r.Id, t.Id) && Query.Contains(r.Name, t.Name)
                && Query.In(r.Category, t.Categories) && Query.In(r.Tag, t.Tags)), r.PagingRequest);
            return context.RespondAsync<ICommandTypesResponse>(new { CommandTypes = items, PagingResponse = paging });
        }

        public Task Consume(ConsumeContext<IStatesRequest> context)
        {
            // IntegrationOnly is not filtered on: the data has no integration states.
            var r = context.Message;
            var (items, paging) = Query.Page(_data.SnapshotStates().Where(s =>
                Query.AnyOf(r.EntityIds, s.Entity?.EntityId) && Query.AnyOf(r.StateTypeIds, s.StateValue?.TypeId)), r.PagingRequest);
            return context.RespondAsync<IStatesResponse>(new { States = items, PagingResponse = paging });
        }

        public Task Consume(ConsumeContext<IStateTypesRequest> context)
        {
            var r = context.Message;
            var (items, paging) = Query.Page(_data.StateTypes.Where(t =>
                Query.Is(r.Id, t.Id) && Query.Contains(r.Name, t.Name)
                && Query.In(r.Category, t.Categories) && Query.In(r.Tag, t.Tags)), r.PagingRequest);
            return context.RespondAsync<IStateTypesResponse>(new { StateTypes = items, PagingResponse = paging });
        }

        public Task Consume(ConsumeContext<IThreatLevelsRequest> context)
        {
            var r = context.Message;
            var items = _data.ThreatLevels.Where(t =>
                Query.Is(r.Id, t.Id) && (r.IsActive == null || t.IsActive == r.IsActive)).ToList();
            return context.RespondAsync<IThreatLevelsResponse>(new { ThreatLevels = items });
        }

        public Task Consume(ConsumeContext<IEventsRequest> context)
        {
            // The newest events first. AreaName matches the events of the devices of the areas of
            // that name; TimeSlotMode is not used.
            var r = context.Message;
            var areaDeviceIds = string.IsNullOrEmpty(r.AreaName)
                ? null
                : _data.Areas.Where(a => Query.Contains(r.AreaName, a.Name)).SelectMany(a => a.DeviceIds ?? new()).ToList();
            var events = _data.SnapshotEvents().Where(e =>
                    Query.AnyOf(r.DeviceIds, e.DeviceId)
                    && Query.AnyOf(r.EventTypeIds, e.EventTypeId)
                    && (r.EventGuids == null || r.EventGuids.Count == 0 || r.EventGuids.Contains(e.EventGuid))
                    && Query.Is(r.DivisionId, e.DeviceDivisionId)
                    && Query.Contains(r.Firstname, e.PersonFirstName)
                    && Query.Contains(r.Lastname, e.PersonLastName)
                    && Query.Is(r.PersonNo, e.PersonId)
                    && Query.Is(r.CardNo, e.CredentialNo)
                    && Query.Contains(r.DeviceName, e.DeviceName)
                    && (areaDeviceIds == null || areaDeviceIds.Contains(e.DeviceId))
                    && (r.FromDateTime == null || e.CreationTime >= r.FromDateTime)
                    && (r.UntilDateTime == null || e.CreationTime <= r.UntilDateTime))
                .OrderByDescending(e => e.CreationTime);
            var (items, _) = Query.Page(events, r.PagingRequest);
            return context.RespondAsync<IEventsResponse>(new { Events = items });
        }

        public Task Consume(ConsumeContext<ICredentialHolderImageRequest> context)
        {
            // MaxWidth and MaxHeight are not applied: the stored images are small already.
            var r = context.Message;
            var image = _data.CredentialHolderImages.FirstOrDefault(i => i.CredentialHolderId == r.CredentialHolderId);
            return context.RespondAsync<ICredentialHolderImageResponse>(new { Image = image });
        }
    }
}
