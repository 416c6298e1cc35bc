/*
 * Defines the AutoMapper conversions between message-broker contract payloads and the API's model
 * types, plus a few mappings in the opposite direction. Broker response envelopes become API query
 * responses, and their collections are converted element by element using the element maps also
 * registered here, such as the ones for states and contextual commands. Paging cursors are pulled
 * up from a nested paging object onto a flat NextCursor. AutoMapper reads every map in this
 * constructor when the profile is registered, so the order of the CreateMap calls within it does
 * not matter.
 */
using System.Diagnostics.CodeAnalysis;
using AutoMapper;
using AutoMapper.Configuration;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse.ContextualCommands;
using Ixdalin.MessageBroker.Contracts.RequestResponse.SceneImages;
using Ixdalin.MessageBroker.Contracts.RequestResponse.SceneNodes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Scenes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.States;
using Area = Ixdalin.MessageBroker.Contracts.Payloads.Area;
using AreaType = Ixdalin.MessageBroker.Contracts.Payloads.AreaType;
using Device = Ixdalin.MessageBroker.Contracts.Payloads.Device;
using DeviceType = Ixdalin.MessageBroker.Contracts.Payloads.DeviceType;
using ThreatLevel = Ixdalin.MapView.Api.Models.ThreatLevel;
using StateType = Ixdalin.MessageBroker.Contracts.Payloads.StateType;
using StateValueType = Ixdalin.MessageBroker.Contracts.Payloads.StateValueType;
using CommandType = Ixdalin.MessageBroker.Contracts.Payloads.CommandType;
using EventType = Ixdalin.MessageBroker.Contracts.Payloads.EventType;
using Ixdalin.MessageBroker.Contracts.RequestResponse.StateTypes;
using CommandStatus = Ixdalin.MapView.Api.Models.CommandStatus;
using Ixdalin.MessageBroker.Contracts.Facts.Versions;

namespace Ixdalin.MapView.Api.Infrastructure.AutoMapper
{
    [ExcludeFromCodeCoverage]
    internal class MapViewProfile : Profile
    {
        public MapViewProfile()
        {
            // Source and destination member names match here, so these MapFrom calls give the same
            // pairing that name matching would. Each collection's elements are converted with
            // whatever map is configured for their element types.
            CreateMap<EventType, Models.EventType>()
                .ForMember(d => d.Properties, opt => opt.MapFrom(src => src.Properties))
                .ForMember(d => d.Tags, opt => opt.MapFrom(src => src.Tags))
                .ForMember(d => d.Categories, opt => opt.MapFrom(src => src.Categories));

            CreateMap<CommandType, Models.CommandType>()
                .ForMember(d => d.Properties, opt => opt.MapFrom(src => src.Properties))
                .ForMember(d => d.Tags, opt => opt.MapFrom(src => src.Tags))
                .ForMember(d => d.Categories, opt => opt.MapFrom(src => src.Categories));

            // Device types and area types carry the same six collections, including the id lists
            // of the event, command and state types they relate to.
            CreateMap<DeviceType, Models.DeviceType>()
                .ForMember(d => d.Properties, opt => opt.MapFrom(src => src.Properties))
                .ForMember(d => d.Tags, opt => opt.MapFrom(src => src.Tags))
                .ForMember(d => d.Categories, opt => opt.MapFrom(src => src.Categories))
                .ForMember(d => d.EventTypeIds, opt => opt.MapFrom(src => src.EventTypeIds))
                .ForMember(d => d.CommandTypeIds, opt => opt.MapFrom(src => src.CommandTypeIds))
                .ForMember(d => d.StateTypeIds, opt => opt.MapFrom(src => src.StateTypeIds));

            CreateMap<AreaType, Models.AreaType>()
                .ForMember(d => d.Properties, opt => opt.MapFrom(src => src.Properties))
                .ForMember(d => d.Tags, opt => opt.MapFrom(src => src.Tags))
                .ForMember(d => d.Categories, opt => opt.MapFrom(src => src.Categories))
                .ForMember(d => d.EventTypeIds, opt => opt.MapFrom(src => src.EventTypeIds))
                .ForMember(d => d.CommandTypeIds, opt => opt.MapFrom(src => src.CommandTypeIds))
                .ForMember(d => d.StateTypeIds, opt => opt.MapFrom(src => src.StateTypeIds));

            CreateMap<Device, Models.Device>()
                .ForMember(d => d.Properties, opt => opt.MapFrom(src => src.Properties))
                .ForMember(d => d.Tags, opt => opt.MapFrom(src => src.Tags))
                .ForMember(d => d.Capabilities, opt => opt.MapFrom(src => src.Capabilities));

            CreateMap<Area, Models.Area>()
                .ForMember(d => d.DeviceIds, opt => opt.MapFrom(src => src.DeviceIds))
                .ForMember(d => d.Properties, opt => opt.MapFrom(src => src.Properties))
                .ForMember(d => d.Tags, opt => opt.MapFrom(src => src.Tags))
                .ForMember(d => d.Capabilities, opt => opt.MapFrom(src => src.Capabilities));

            // Results is filled from ContextualCommands. Each element is converted through a
            // configured element map, and the map on the next line is the one this profile
            // provides for ContextualCommand.
            CreateMap<IContextualCommandsResponse, Models.DeviceCommandQueryReponse>()
                .ForMember(d => d.Results, opt => opt.MapFrom(src => src.ContextualCommands));

            CreateMap<ContextualCommand, CommandStatus>();
            
            // The same broker response interface feeds both the device and the area command query
            // responses, so a change to ContextualCommands affects both.
            CreateMap<IContextualCommandsResponse, Models.AreaCommandQueryReponse>()
                .ForMember(d => d.Results, opt => opt.MapFrom(src => src.ContextualCommands));

            // No member options are given, so values are paired by matching names.
            CreateMap<MessageBroker.Contracts.Payloads.ThreatLevel, Models.ThreatLevel>();
            // PagingResponse can be absent. The ternary then yields a null NextCursor instead of
            // reading through a null reference. For example, a response without paging produces a
            // StateQueryResponse with States filled and NextCursor null.
            CreateMap<IStatesResponse, Models.StateQueryResponse>()
                .ForMember(d => d.States, opt => opt.MapFrom(src => src.States))
                .ForMember(d => d.NextCursor,
                    opt => opt.MapFrom(src => src.PagingResponse != null ? src.PagingResponse.NextCursor : null));

            // Flattens the nested Entity and StateValue parts of each state into one State. Entity
            // supplies the source id and division id, and StateValue supplies the update time,
            // value and type id.
            CreateMap<StateEntityValue, Models.State>()
                .ForMember(d => d.SourceId, opt => opt.MapFrom(src => src.Entity.EntityId))
                .ForMember(d => d.SourceDivisionId, opt => opt.MapFrom(src => src.Entity.EntityDivisionId))
                .ForMember(d => d.LastUpdated, opt => opt.MapFrom(src => src.StateValue.LastUpdated))
                .ForMember(d => d.Value, opt => opt.MapFrom(src => src.StateValue.Value))
                .ForMember(d => d.TypeId, opt => opt.MapFrom(src => src.StateValue.TypeId));

            // Uses the same null-guarded cursor pattern as the state query response, so a missing
            // PagingResponse leaves NextCursor null.
            CreateMap<IStateTypesResponse, StateTypeQueryResponse>()
                .ForMember(d => d.StateTypes, opt => opt.MapFrom(src => src.StateTypes))
                .ForMember(d => d.NextCursor,
                    opt => opt.MapFrom(src => src.PagingResponse != null ? src.PagingResponse.NextCursor : null));

            CreateMap<StateType, Models.StateType>()
                .ForMember(d => d.StateValueTypes, opt => opt.MapFrom(src => src.StateValueTypes));

            CreateMap<StateValueType, Models.StateValueType>()
                .ForMember(d => d.StateTypeId, opt => opt.MapFrom(src => src.Id))
                .ForMember(d => d.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(d => d.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(d => d.Description, opt => opt.MapFrom(src => src.Description));

            // This relies entirely on name matching between the response interface and the query
            // response. The scene element map on the next line converts the items in the
            // collection.
            CreateMap<IScenesResponse, SceneQueryResponse>();
            // ReverseMap also registers Models.SceneInfo to the payload type, so one definition
            // serves both directions. The scene node and scene image pairs below follow the same
            // pattern.
            CreateMap<MessageBroker.Contracts.Payloads.SceneInfo, Models.SceneInfo>().ReverseMap();

            CreateMap<ISceneNodesResponse, SceneNodeQueryResponse>();
            CreateMap<MessageBroker.Contracts.Payloads.SceneNodeInfo, Models.SceneNodeInfo>().ReverseMap();

            CreateMap<ISceneImagesResponse, SceneImageQueryResponse>();
            CreateMap<MessageBroker.Contracts.Payloads.SceneImageInfo, Models.SceneImageInfo>().ReverseMap();

            // The destination is an interface, so AutoMapper builds a runtime proxy type for it.
            // IsApi is ignored and left unset on the proxy. ReverseMap adds the IVersionFact to
            // VersionDocument direction as well.
            CreateMap<Models.VersionDocument, IVersionFact>()
                .ForMember(d => d.IsApi, opt => opt.Ignore())
                .ReverseMap();

            // AreaId is ignored, so the mapped AreaServiceQuery never takes an area id from the
            // AreaQuery, and configuration validation does not report it as unmapped.
            CreateMap<AreaQuery, AreaServiceQuery>()
                .ForMember(d => d.DomainId, opt => opt.MapFrom(src => src.DomainId))
                .ForMember(d => d.AreaTypeId, opt => opt.MapFrom(src => src.AreaTypeId))
                .ForMember(d => d.Cursor, opt => opt.MapFrom(src => src.Cursor))
                .ForMember(d => d.Limit, opt => opt.MapFrom(src => src.Limit))
                .ForMember(d => d.AreaId, opt => opt.Ignore());
        }
    }
}
