/*
 * Checks how the paged providers walk several domains. ListDevicesProvider and
 * ListCommandTypesProvider serve fixed per-domain lists, using an integer offset as the cursor.
 * Each test queries a newly built PagedDevicesProvider or PagedCommandTypesProvider over and over,
 * passing back NextCursor until it is null or ten pages have been taken. The pages are then
 * flattened and compared, in order, with the expected ids. The tests expect the user's
 * granted-domain claims, built by User, to decide which domains are visited, and expect a page
 * made short by filtering not to end its domain early.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.MapView.Api.Application.Services.CommandTypes;
using Ixdalin.MapView.Api.Application.Services.Devices;
using Ixdalin.MapView.Api.Application.Services.Domains;
using Ixdalin.MapView.Api.Models;
using Ixdalin.MessageBroker.Contracts.Extensions;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using CommandType = Ixdalin.MapView.Api.Models.CommandType;
using Device = Ixdalin.MapView.Api.Models.Device;

namespace Ixdalin.MapView.Api.Tests
{
    /// <summary>
    /// The paging rules across domains: PagedDevicesProvider and PagedCommandTypesProvider over the
    /// real domain services, with a single-domain provider that pages a fixed list per domain by offset.
    /// </summary>
    public class DomainPagingTests
    {
        /// <summary>
        /// Devices per domain, keyed by the DomainId a query carries; a key that is not here makes
        /// the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, string[]> DevicesByDomain = new Dictionary<string, string[]>
        {
            ["ACE"] = new[] { "a1", "a2", "a3" },
            ["IP"] = new[] { "i1", "i2" },
        };

        /// <summary>
        /// A domain's page by offset; ids of another domain ("other-...") are dropped as the
        /// single-domain providers drop them, so such a page is short and still has a cursor.
        /// </summary>
        private static (List<string> Ids, string Next) PageOf(string[] all, string cursor, int limit)
        {
            // A null cursor starts at offset 0; any other cursor must be a decimal integer, since
            // int.Parse throws otherwise.
            var offset = cursor == null ? 0 : int.Parse(cursor);
            var page = all.Skip(offset).Take(limit).ToList();
            // The next cursor is the offset just past this page, or null once the list is used up.
            // With three ids and limit 2, offset 0 gives the first two ids and cursor "2"; offset
            // 2 gives one id and null.
            var next = offset + page.Count < all.Length ? (offset + page.Count).ToString() : null;
            // Filtering runs after the next cursor is computed, so dropped ids still move the
            // offset forward.
            return (page.Where(id => !id.StartsWith("other-")).ToList(), next);
        }

        /// <summary>
        /// Serves DevicesByDomain[query.DomainId] one page at a time and does not look at the user
        /// context.
        /// </summary>
        private class ListDevicesProvider : IDevicesProvider
        {
            public Task<DeviceQueryResponse> QueryAsync(DeviceQuery query, UserContext userContext, CancellationToken cancellationToken = default)
            {
                var (ids, next) = PageOf(DevicesByDomain[query.DomainId], query.Cursor, query.Limit);
                return Task.FromResult(new DeviceQueryResponse { Results = ids.Select(id => new Device { Id = id }).ToList(), NextCursor = next });
            }
        }

        private class ListCommandTypesProvider : ICommandTypesProvider
        {
            public Task<CommandTypeQueryResponse> QueryAsync(CommandTypeQuery query, UserContext userContext, CancellationToken cancellationToken = default)
            {
                // ACE has a foreign id between its own two. With limit 2, its first page filters
                // down to just "a1" but still returns cursor "2", and its second page is "a2" with
                // no cursor. Every other domain gets the single id "i1".
                var all = query.DomainId == "ACE" ? new[] { "a1", "other-1", "a2" } : new[] { "i1" };
                var (ids, next) = PageOf(all, query.Cursor, query.Limit);
                return Task.FromResult(new CommandTypeQueryResponse { Results = ids.Select(id => new CommandType(id, query.DomainId, id)).ToList(), NextCursor = next });
            }
        }

        /// <summary>
        /// Builds the adapter from new instances of the real domain, cursor and execution services
        /// on every call.
        /// </summary>
        private static DomainsServiceAdapter CreateAdapter() =>
            new DomainsServiceAdapter(new DomainsService(NullLogger<DomainsService>.Instance),
                new DomainCursorService(), new DomainExecutionService());

        private static PagedDevicesProvider CreateProvider() =>
            new PagedDevicesProvider(NullLogger<PagedDevicesProvider>.Instance, new ListDevicesProvider(), CreateAdapter());

        /// <summary>
        /// Builds a user whose claims grant exactly the given domains, one GrantedDomainClaimType
        /// claim per name, in the order given.
        /// </summary>
        internal static UserContext User(params string[] domains) =>
            new UserContext("user", "workstation",
                domains.Select(d => new UserClaim(UserContextExtensions.GrantedDomainClaimType, d)).ToList(),
                new Dictionary<string, string>());

        /// <summary>
        /// Collects each page's ids until NextCursor comes back null. The cap of ten pages stops a
        /// cursor that never ends from looping forever. A null domainId leaves the query without a
        /// domain.
        /// </summary>
        private static async Task<List<List<string>>> PageAllAsync(int limit, UserContext user, string domainId = null)
        {
            var pages = new List<List<string>>();
            string cursor = null;
            do
            {
                // A new provider per request, as the container gives each request its own.
                var response = await CreateProvider().QueryAsync(new DeviceQuery { Limit = limit, Cursor = cursor, DomainId = domainId }, user);
                pages.Add(response.Results.Select(x => x.Id).ToList());
                cursor = response.NextCursor;
            } while (cursor != null && pages.Count < 10);
            return pages;
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(5)]
        [InlineData(10)]
        public async Task Paging_across_granted_domains_gives_each_device_once(int limit)
        {
            // The user grants IP before ACE, yet ACE's devices are expected first. Every limit,
            // from one up to more than all five devices, must give the same sequence.
            var pages = await PageAllAsync(limit, User("IP", "ACE"));

            Assert.Equal(new[] { "a1", "a2", "a3", "i1", "i2" }, pages.SelectMany(x => x));
            // An empty page that still has a cursor fails here. This includes limit 3, where ACE's
            // three devices fill the first page exactly.
            Assert.All(pages, page => Assert.NotEmpty(page));
        }

        [Fact]
        public async Task Only_granted_domains_are_paged()
        {
            Assert.Equal(new[] { "i1", "i2" }, (await PageAllAsync(2, User("IP"))).SelectMany(x => x));
            // Naming ACE in the query does not widen access: a user granted only IP gets no
            // devices at all, not even IP's own.
            Assert.Empty((await PageAllAsync(2, User("IP"), "ACE")).SelectMany(x => x));
        }

        [Fact]
        public async Task A_page_that_filtering_made_short_goes_on_in_its_domain()
        {
            var pages = new List<List<string>>();
            string cursor = null;
            do
            {
                // A new provider for each request, as in PageAllAsync.
                var response = await new PagedCommandTypesProvider(NullLogger<PagedCommandTypesProvider>.Instance,
                    new ListCommandTypesProvider(), CreateAdapter()).QueryAsync(new CommandTypeQuery { Limit = 2, Cursor = cursor }, User("IP", "ACE"));
                pages.Add(response.Results.Select(x => x.Id).ToList());
                cursor = response.NextCursor;
            } while (cursor != null && pages.Count < 10);

            // ACE's first page of two holds one of its own command types and one of another domain.
            Assert.Equal(new[] { "a1", "a2", "i1" }, pages.SelectMany(x => x));
        }
    }
}
