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

    /// <summary>
    /// The same colours for the signal-to-noise ratio in dB: green where every spreading factor
    /// still decodes (-7.5 dB at SF7), amber below that, red near the -20 dB limit of SF12.
    /// </summary>
    public static Color GetSnrColor(decimal snr) => snr switch
    {
        >= -7 => Color.Success,
        >= -15 => Color.Warning,
        _ => Color.Error,
    };
}
