// Stand-in for the records of the system's backend services: devices, areas, their types, event,
// command and state types, states, threat levels, access events and credential holder images, read
// from data.json beside the program. States and events also take what is posted over HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace BackendStandIn
{
    public class DataStore
    {
        public List<Device> Devices { get; set; } = new List<Device>();
        public List<Area> Areas { get; set; } = new List<Area>();
        public List<DeviceType> DeviceTypes { get; set; } = new List<DeviceType>();
        public List<AreaType> AreaTypes { get; set; } = new List<AreaType>();
        public List<EventType> EventTypes { get; set; } = new List<EventType>();
        public List<CommandType> CommandTypes { get; set; } = new List<CommandType>();
        public List<StateType> StateTypes { get; set; } = new List<StateType>();
        public List<StateEntityValue> States { get; set; } = new List<StateEntityValue>();
        public List<ThreatLevel> ThreatLevels { get; set; } = new List<ThreatLevel>();
        public List<AmsEvent> Events { get; set; } = new List<AmsEvent>();
        public List<CredentialHolderImage> CredentialHolderImages { get; set; } = new List<CredentialHolderImage>();

        /// <summary>Scenes to start with (the home scene); scenes live in <see cref="MapStore"/> afterwards.</summary>
        public List<SceneInfo> Scenes { get; set; } = new List<SceneInfo>();

        public static DataStore Load(string path)
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            return JsonSerializer.Deserialize<DataStore>(File.ReadAllText(path), options);
        }

        /// <summary>A snapshot of the states, safe to filter while a POST changes them.</summary>
        public List<StateEntityValue> SnapshotStates()
        {
            lock (States)
            {
                return States.ToList();
            }
        }

        /// <summary>Replaces the state of that entity and type, or adds it.</summary>
        public void SetState(StateEntityValue state)
        {
            lock (States)
            {
                States.RemoveAll(s => s.Entity?.EntityId == state.Entity.EntityId && s.StateValue?.TypeId == state.StateValue.TypeId);
                States.Add(state);
            }
        }

        public List<AmsEvent> SnapshotEvents()
        {
            lock (Events)
            {
                return Events.ToList();
            }
        }

        public void AddEvent(AmsEvent amsEvent)
        {
            lock (Events)
            {
                Events.Add(amsEvent);
            }
        }
    }

    /// <summary>Filtering and cursor paging shared by the consumers.</summary>
    public static class Query
    {
        /// <summary>True when the filter is null or empty, or equals the value (ignoring case).</summary>
        public static bool Is(string filter, string value) =>
            string.IsNullOrEmpty(filter) || string.Equals(filter, value, StringComparison.OrdinalIgnoreCase);

        /// <summary>True when the filter is null or empty, or the value contains it (ignoring case).</summary>
        public static bool Contains(string filter, string value) =>
            string.IsNullOrEmpty(filter) || (value ?? string.Empty).Contains(filter, StringComparison.OrdinalIgnoreCase);

        /// <summary>True when the filter is null or empty, or the list holds it (ignoring case).</summary>
        public static bool In(string filter, IEnumerable<string> values) =>
            string.IsNullOrEmpty(filter) || (values ?? Enumerable.Empty<string>()).Contains(filter, StringComparer.OrdinalIgnoreCase);

        /// <summary>True when the filter list is null or empty, or holds the value (ignoring case).</summary>
        public static bool AnyOf(IEnumerable<string> filter, string value) =>
            filter == null || !filter.Any() || filter.Contains(value, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// One page of the items. The cursor is the offset as a decimal string (null: the start);
        /// a limit of 0 or less, or no paging request, means all the rest. NextCursor is set while
        /// more items remain and null at the end.
        /// </summary>
        public static (List<T> Items, PagingResponse Paging) Page<T>(IEnumerable<T> items, PagingRequest paging)
        {
            var all = items.ToList();
            var offset = 0;
            if (!string.IsNullOrEmpty(paging?.Cursor)
                && (!int.TryParse(paging.Cursor, out offset) || offset < 0))
            {
                throw new ArgumentException($"Invalid cursor '{paging.Cursor}'");
            }

            var limit = paging == null || paging.Limit <= 0 ? int.MaxValue : paging.Limit;
            var page = all.Skip(offset).Take(limit).ToList();
            var end = offset + page.Count;
            var next = end < all.Count ? end.ToString() : null;
            return (page, new PagingResponse { NextCursor = next });
        }
    }
}
