namespace TempTrack.ApiContracts.DTOs;

/// <summary>
/// The last reading of one visible device, as the home page and the details page show it.
/// </summary>
public class DeviceCard
{
    public string DevEUI { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? Image { get; set; }
    public DateTimeOffset? Timestamp { get; set; }
    public decimal Temperature { get; set; }
    public decimal? TemperatureDiff { get; set; }
    public bool TemperatureAlert { get; set; }
    public decimal Humidity { get; set; }
    public decimal? HumidityDiff { get; set; }
    public bool HumidityAlert { get; set; }
    public int Rssi { get; set; }
    public decimal Snr { get; set; }
    /// <summary>
    /// The details page draws these thresholds as the lower and upper edges of a shaded band on its
    /// temperature and humidity charts.
    /// </summary>
    public decimal? MinTemperature { get; set; }
    public decimal? MaxTemperature { get; set; }
    public decimal? MinHumidity { get; set; }
    public decimal? MaxHumidity { get; set; }
}

public class DeviceInfo
{
    public string DevEUI { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? Image { get; set; }
    public decimal Calibration { get; set; }
    public bool IsActive { get; set; }
}

public class DeviceEditModel
{
    public string DevEUI { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public int? ModelId { get; set; }
    public decimal Calibration { get; set; }
    public int? ReportingInterval { get; set; }
    public decimal? MinTemperature { get; set; }
    public decimal? MaxTemperature { get; set; }
    public decimal? MinHumidity { get; set; }
    public decimal? MaxHumidity { get; set; }
    public bool IsActive { get; set; }
}

public class DeviceModel
{
    /// <summary>
    /// Null for the "nothing chosen" entry from EmptyWithLabel.
    /// </summary>
    public int? Id { get; set; }
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// The "nothing chosen" entry of a select: no id, so it matches a device without a model.
    /// </summary>
    public static DeviceModel EmptyWithLabel(string label) => new() { Name = label };
}

public class SensorDetails
{
    public DeviceCard DeviceCard { get; set; } = new();
    /// <summary>
    /// No order is assumed here; the details page sorts by Timestamp itself where order matters.
    /// </summary>
    public List<SensorValues> Values { get; set; } = [];
}

public class SensorValues
{
    public DateTimeOffset Timestamp { get; set; }
    /// <summary>
    /// The details page compares Year and Month with the local clock to pick the current month. It
    /// groups its daily minimum and maximum by Day, not by Timestamp.
    /// </summary>
    public int Year { get; set; }
    public int Month { get; set; }
    public int Day { get; set; }
    public decimal CalibratedTemperature { get; set; }
    public decimal Humidity { get; set; }
    public int RSSI { get; set; }
    public decimal SNR { get; set; }
}
