namespace TempTrack.ApiContracts.DTOs;

public class HourlyAverageView
{
    public int Day { get; set; }
    public int Hour { get; set; }
    public decimal MinTemperature { get; set; }
    public decimal AvgTemperature { get; set; }
    public decimal MaxTemperature { get; set; }
}

/// <summary>
/// One reading outside its device's limits; an overflow is the amount past the limit, null where
/// that value is inside its limits.
/// </summary>
public class TemperatureAndHumidityOverflowsView
{
    public DateTimeOffset Timestamp { get; set; }
    public string DeviceName { get; set; } = string.Empty;
    public decimal? MinAllowedTemperature { get; set; }
    public decimal Temperature { get; set; }
    public decimal? MaxAllowedTemperature { get; set; }
    public decimal? TemperatureOverflow { get; set; }
    public decimal? MinAllowedHumidity { get; set; }
    public decimal Humidity { get; set; }
    public decimal? MaxAllowedHumidity { get; set; }
    public decimal? HumidityOverflow { get; set; }
}

/// <summary>
/// The lowest and highest values of one device on one day.
/// </summary>
public class MinAndMaxValuesView
{
    public string DeviceName { get; set; } = string.Empty;
    public DateTime Date { get; set; }
    public decimal MinTemperature { get; set; }
    public decimal MaxTemperature { get; set; }
    public decimal MinHumidity { get; set; }
    public decimal MaxHumidity { get; set; }
}
