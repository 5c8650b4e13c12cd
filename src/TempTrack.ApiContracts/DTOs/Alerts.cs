namespace TempTrack.ApiContracts.DTOs;

/// <summary>
/// A way of sending notifications; Id names the implementation that an Alert refers to.
/// </summary>
public class AlertChannel
{
    public string? Id { get; set; }
    public string Description { get; set; } = string.Empty;
    public bool RequiresArgument { get; set; }
    public string? Placeholder { get; set; }

    /// <summary>
    /// The "nothing chosen" entry of a select: no id, so it matches an alert without a channel.
    /// </summary>
    public static AlertChannel Empty(string description) => new() { Description = description };
}

public class Alert
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
    public string? Implementation { get; set; }
    public string? Argument { get; set; }
    public List<string> Devices { get; set; } = [];
    public bool IsActive { get; set; }
}
