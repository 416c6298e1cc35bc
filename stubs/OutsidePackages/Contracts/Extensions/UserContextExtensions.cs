// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System;
using System.Collections.Generic;
using System.Linq;
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.MessageBroker.Contracts.Extensions;

public static class UserContextExtensions
{
    public const string GrantedDomainClaimType = "http://ixdalin.com/claims/granteddomain";

    // A context without claims is a service's own context: it is granted no domain list but passes every domain check.
    public static IReadOnlyCollection<string> GetGrantedDomainIds(this UserContext userContext)
    {
        if (userContext == null)
            throw new ArgumentNullException(nameof(userContext));

        return GrantedDomainClaims(userContext).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
    }

    public static bool IsDomainGranted(this UserContext userContext, string domainId)
    {
        if (userContext == null)
            throw new ArgumentNullException(nameof(userContext));

        return userContext.Claims == null
            || GrantedDomainClaims(userContext).Contains(domainId, StringComparer.OrdinalIgnoreCase);
    }

    private static IEnumerable<string> GrantedDomainClaims(UserContext userContext) =>
        (userContext.Claims ?? Enumerable.Empty<UserClaim>())
            .Where(c => c != null && c.Type == GrantedDomainClaimType && !string.IsNullOrEmpty(c.Value))
            .Select(c => c.Value);
}
