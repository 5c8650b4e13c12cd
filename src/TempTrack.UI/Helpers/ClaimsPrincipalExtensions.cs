using System.Security.Claims;

namespace TempTrack.UI.Helpers;

public static class ClaimsPrincipalExtensions
{
    public static string GivenName(this ClaimsPrincipal user) =>
        user.FindFirst(ClaimTypes.GivenName)?.Value ?? string.Empty;

    /// <summary>
    /// The first letters of the given name and the surname, in capitals.
    /// </summary>
    public static string Initials(this ClaimsPrincipal user) =>
        string.Concat(new[] { ClaimTypes.GivenName, ClaimTypes.Surname }
            .Select(type => user.FindFirst(type)?.Value)
            .Where(value => !string.IsNullOrEmpty(value))
            .Select(value => char.ToUpperInvariant(value![0])));
}
