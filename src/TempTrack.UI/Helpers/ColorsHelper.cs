using Microsoft.FluentUI.AspNetCore.Components;

namespace TempTrack.UI.Helpers;

public static class ColorsHelper
{
    /// <summary>
    /// Green for a good signal level, amber for a weak one, red for one near the limit of
    /// reception.
    /// </summary>
    public static Color GetRssiColor(decimal level) => level switch
    {
        >= -100 => Color.Success,
        >= -115 => Color.Warning,
        _ => Color.Error,
    };
}
