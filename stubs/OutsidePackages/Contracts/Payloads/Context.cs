// Stand-in for the unserved package Ixdalin.MessageBroker.Contracts: only the members that src/ uses.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ixdalin.MessageBroker.Contracts.Payloads;

public class UserContext
{
    public UserContext(string userName, string workstationName, IEnumerable<UserClaim> claims,
        IDictionary<string, string> grantedDivisions)
    {
        UserName = userName;
        WorkstationName = workstationName;
        Claims = claims;
        GrantedDivisions = grantedDivisions;
    }

    public string UserName { get; }
    public string WorkstationName { get; }
    public IEnumerable<UserClaim> Claims { get; }

    // Key: division id, value: division name.
    public IDictionary<string, string> GrantedDivisions { get; }
}

public class UserClaim
{
    public UserClaim()
    {
    }

    [JsonConstructor]
    public UserClaim(string type, string value)
    {
        Type = type;
        Value = value;
    }

    public string Type { get; set; }
    public string Value { get; set; }
}

public class PagingRequest
{
    public PagingRequest(string cursor, int limit)
    {
        Cursor = cursor;
        Limit = limit;
    }

    public string Cursor { get; }
    public int Limit { get; }
}

public class PagingResponse
{
    public string NextCursor { get; set; }
}

public class KeyValueContext
{
    public KeyValueContext(string userId, string machineName, string applicationName)
    {
        UserId = userId;
        MachineName = machineName;
        ApplicationName = applicationName;
    }

    public string UserId { get; }
    public string MachineName { get; }
    public string ApplicationName { get; }
}
