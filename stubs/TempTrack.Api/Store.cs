// Stand-in for the TempTrack backend server: its data, held in memory for as long as it runs.
using Microsoft.AspNetCore.Identity;
using TempTrack.ApiContracts.DTOs;

namespace TempTrack.Api;

public class User
{
    public string Id { get; } = Guid.NewGuid().ToString();
    public string Email { get; set; } = string.Empty;
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public string PasswordHash { get; set; } = string.Empty;
    public bool IsConfirmed { get; set; }
    public string? ConfirmationCode { get; set; }
    public string? ResetCode { get; set; }
    public List<string> Roles { get; set; } = [];

    public UserInfo ToInfo() => new()
    {
        Id = Id, Email = Email, FirstName = FirstName, LastName = LastName, IsConfirmed = IsConfirmed, Roles = [.. Roles]
    };
}

public class Device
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
    public bool IsActive { get; set; } = true;

    public bool TemperatureOutside(decimal value) => value < MinTemperature || value > MaxTemperature;

    public bool HumidityOutside(decimal value) => value < MinHumidity || value > MaxHumidity;
}

/// <summary>
/// One uplink; Temperature is the calibrated value, RawTemperature what the sensor sent.
/// </summary>
public record Reading(string DevEUI, DateTimeOffset Timestamp, decimal RawTemperature, decimal Temperature, decimal Humidity, int Rssi, decimal Snr)
{
    public DateTime Local => Timestamp.ToLocalTime().DateTime;
}

public class Store
{
    public static readonly PasswordHasher<User> Hasher = new();

    public object Lock { get; } = new();
    public List<User> Users { get; } = [];
    public List<Device> Devices { get; } = [];
    public List<Reading> Readings { get; } = [];
    public List<Alert> Alerts { get; } = [];

    public User? FindUser(string? email) =>
        Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));

    public Device? FindDevice(string devEUI) =>
        Devices.FirstOrDefault(d => string.Equals(d.DevEUI, devEUI, StringComparison.OrdinalIgnoreCase));

    public IEnumerable<Reading> ReadingsOf(Device device) =>
        Readings.Where(r => r.DevEUI == device.DevEUI).OrderBy(r => r.Timestamp);

    public DeviceCard CardOf(Device device)
    {
        var last = ReadingsOf(device).TakeLast(2).ToArray();
        var card = new DeviceCard
        {
            DevEUI = device.DevEUI,
            Name = device.Name,
            MinTemperature = device.MinTemperature,
            MaxTemperature = device.MaxTemperature,
            MinHumidity = device.MinHumidity,
            MaxHumidity = device.MaxHumidity,
        };
        if (last.Length == 0)
        {
            return card;
        }

        var reading = last[^1];
        card.Timestamp = reading.Timestamp;
        card.Temperature = reading.Temperature;
        card.Humidity = reading.Humidity;
        card.Rssi = reading.Rssi;
        card.Snr = reading.Snr;
        card.TemperatureAlert = device.TemperatureOutside(reading.Temperature);
        card.HumidityAlert = device.HumidityOutside(reading.Humidity);
        if (last.Length == 2)
        {
            card.TemperatureDiff = reading.Temperature - last[0].Temperature;
            card.HumidityDiff = reading.Humidity - last[0].Humidity;
        }

        return card;
    }

    /// <summary>
    /// The readings outside their device's limits, with the amount past the limit that each broke.
    /// </summary>
    public IEnumerable<TemperatureAndHumidityOverflowsView> Overflows() =>
        from reading in Readings
        join device in Devices on reading.DevEUI equals device.DevEUI
        where device.TemperatureOutside(reading.Temperature) || device.HumidityOutside(reading.Humidity)
        orderby reading.Timestamp
        select new TemperatureAndHumidityOverflowsView
        {
            Timestamp = reading.Timestamp,
            DeviceName = device.Name,
            MinAllowedTemperature = device.MinTemperature,
            Temperature = reading.Temperature,
            MaxAllowedTemperature = device.MaxTemperature,
            TemperatureOverflow = Past(reading.Temperature, device.MinTemperature, device.MaxTemperature),
            MinAllowedHumidity = device.MinHumidity,
            Humidity = reading.Humidity,
            MaxAllowedHumidity = device.MaxHumidity,
            HumidityOverflow = Past(reading.Humidity, device.MinHumidity, device.MaxHumidity),
        };

    private static decimal? Past(decimal value, decimal? min, decimal? max) =>
        value < min ? value - min : value > max ? value - max : null;

    public IEnumerable<HourlyAverageView> HourlyAverages(Device device, int year, int month) =>
        from reading in ReadingsOf(device)
        where reading.Local.Year == year && reading.Local.Month == month
        group reading by (reading.Local.Day, reading.Local.Hour) into hour
        orderby hour.Key
        select new HourlyAverageView
        {
            Day = hour.Key.Day,
            Hour = hour.Key.Hour,
            MinTemperature = hour.Min(r => r.Temperature),
            AvgTemperature = Math.Round(hour.Average(r => r.Temperature), 2),
            MaxTemperature = hour.Max(r => r.Temperature),
        };

    public IEnumerable<MinAndMaxValuesView> MinMax() =>
        from reading in Readings
        join device in Devices on reading.DevEUI equals device.DevEUI
        group reading by (Device: device, reading.Local.Date) into day
        orderby day.Key.Date, day.Key.Device.Name
        select new MinAndMaxValuesView
        {
            DeviceName = day.Key.Device.Name,
            Date = day.Key.Date,
            MinTemperature = day.Min(r => r.Temperature),
            MaxTemperature = day.Max(r => r.Temperature),
            MinHumidity = day.Min(r => r.Humidity),
            MaxHumidity = day.Max(r => r.Humidity),
        };
}
