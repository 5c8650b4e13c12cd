// Stand-in for the TempTrack backend server: the device, alert and report routes.
using FluentValidation;
using TempTrack.ApiContracts.DTOs;

namespace TempTrack.Api;

public static class Endpoints
{
    /// <summary>
    /// The validation problem of a model that its validator refuses, or null for a valid one.
    /// </summary>
    public static IResult? Invalid<T>(IValidator<T> validator, T model)
    {
        var result = validator.Validate(model);
        return result.IsValid ? null : Results.ValidationProblem(result.ToDictionary());
    }

    public static void MapDevices(this WebApplication app, Store store, List<DeviceModel> models, ILogger log)
    {
        var devices = app.MapGroup("").RequireAuthorization();

        devices.MapGet("devices/cards", () =>
        {
            lock (store.Lock) return store.Devices.Where(d => d.IsActive).Select(store.CardOf).ToList();
        });

        devices.MapGet("devices", () =>
        {
            lock (store.Lock)
                return store.Devices.Select(d => new DeviceInfo
                {
                    DevEUI = d.DevEUI, Name = d.Name, Calibration = d.Calibration, IsActive = d.IsActive
                }).ToList();
        });

        devices.MapGet("device-models", () => models);

        devices.MapGet("devices/{devEUI}", (string devEUI) =>
        {
            lock (store.Lock)
                return store.FindDevice(devEUI) is { } d
                    ? Results.Ok(new DeviceEditModel
                    {
                        DevEUI = d.DevEUI, Name = d.Name, ModelId = d.ModelId, Calibration = d.Calibration,
                        ReportingInterval = d.ReportingInterval, MinTemperature = d.MinTemperature,
                        MaxTemperature = d.MaxTemperature, MinHumidity = d.MinHumidity, MaxHumidity = d.MaxHumidity,
                        IsActive = d.IsActive
                    })
                    : Results.NotFound();
        });

        // Calibration and the reporting interval have routes of their own, so saving leaves them.
        devices.MapPut("devices/{devEUI}", (string devEUI, DeviceEditModel model) =>
        {
            if (Invalid(new DeviceEditModelValidator(), model) is { } invalid)
            {
                return invalid;
            }

            lock (store.Lock)
            {
                if (store.FindDevice(devEUI) is not { } d)
                {
                    return Results.NotFound();
                }

                d.Name = model.Name;
                d.ModelId = model.ModelId;
                d.MinTemperature = model.MinTemperature;
                d.MaxTemperature = model.MaxTemperature;
                d.MinHumidity = model.MinHumidity;
                d.MaxHumidity = model.MaxHumidity;
                d.IsActive = model.IsActive;
                return Results.Ok();
            }
        });

        // The calibration is what must be added to the last raw reading to give the reference.
        devices.MapPut("devices/{devEUI}/calibrate", (string devEUI, CalibrationRequest request) =>
        {
            lock (store.Lock)
            {
                if (store.FindDevice(devEUI) is not { } d)
                {
                    return Results.NotFound();
                }

                if (store.ReadingsOf(d).LastOrDefault() is not { } last)
                {
                    return Results.BadRequest();
                }

                d.Calibration = request.CurrentTemperature - last.RawTemperature;
                return Results.Ok(new { calibration = d.Calibration });
            }
        });

        devices.MapPut("devices/{devEUI}/reset-calibration", (string devEUI) =>
        {
            lock (store.Lock)
            {
                if (store.FindDevice(devEUI) is not { } d)
                {
                    return Results.NotFound();
                }

                d.Calibration = 0;
                return Results.Ok();
            }
        });

        devices.MapPut("devices/{devEUI}/reporting-interval", (string devEUI, IntervalRequest request) =>
        {
            lock (store.Lock)
            {
                if (store.FindDevice(devEUI) is not { } d)
                {
                    return Results.NotFound();
                }

                d.ReportingInterval = request.Interval;
                log.LogInformation("Downlink to {DevEUI}: reporting interval {Interval} min", d.DevEUI, request.Interval);
                return Results.Ok();
            }
        });

        devices.MapGet("devices/{devEUI}/values", (string devEUI) =>
        {
            lock (store.Lock)
                return store.FindDevice(devEUI) is { } d
                    ? Results.Ok(new SensorDetails
                    {
                        DeviceCard = store.CardOf(d),
                        Values = store.ReadingsOf(d).Select(r => new SensorValues
                        {
                            Timestamp = r.Timestamp, Year = r.Local.Year, Month = r.Local.Month, Day = r.Local.Day,
                            CalibratedTemperature = r.Temperature, Humidity = r.Humidity, RSSI = r.Rssi, SNR = r.Snr
                        }).ToList()
                    })
                    : Results.NotFound();
        });
    }

    public static void MapAlerts(this WebApplication app, Store store, List<AlertChannel> channels, ILogger log)
    {
        var alerts = app.MapGroup("alerts").RequireAuthorization(p => p.RequireRole("ResponsibleUser"));
        string? ChannelName(Alert alert) => channels.FirstOrDefault(c => c.Id == alert.Implementation)?.Description;

        alerts.MapGet("channels", () => channels);
        alerts.MapGet("", () => { lock (store.Lock) return store.Alerts.ToList(); });
        alerts.MapGet("{id:guid}", (Guid id) =>
        {
            if (id == Guid.Empty)
            {
                return Results.Ok(new Alert());
            }

            lock (store.Lock) return store.Alerts.FirstOrDefault(a => a.Id == id) is { } alert ? Results.Ok(alert) : Results.NotFound();
        });

        alerts.MapPost("", (Alert alert) =>
        {
            if (Invalid(new AlertValidator(), alert) is { } invalid)
            {
                return invalid;
            }

            alert.Id = Guid.NewGuid();
            alert.Name = ChannelName(alert);
            lock (store.Lock) store.Alerts.Add(alert);
            return Results.Ok(new { id = alert.Id });
        });

        alerts.MapPut("{id:guid}", (Guid id, Alert alert) =>
        {
            if (Invalid(new AlertValidator(), alert) is { } invalid)
            {
                return invalid;
            }

            lock (store.Lock)
            {
                var index = store.Alerts.FindIndex(a => a.Id == id);
                if (index < 0)
                {
                    return Results.NotFound();
                }

                alert.Id = id;
                alert.Name = ChannelName(alert);
                store.Alerts[index] = alert;
                return Results.Ok();
            }
        });

        alerts.MapPost("{id:guid}/test", (Guid id) =>
        {
            lock (store.Lock)
            {
                if (store.Alerts.FirstOrDefault(a => a.Id == id) is not { } alert)
                {
                    return Results.NotFound();
                }

                log.LogInformation("Notification through {Channel} to {Argument}: test of the alert for {Devices}",
                    alert.Name, alert.Argument, string.Join(", ", alert.Devices));
                return Results.Ok();
            }
        });
    }

    public static void MapReports(this WebApplication app, Store store)
    {
        var reports = app.MapGroup("").RequireAuthorization();

        reports.MapGet("reports/hourly-averages", (string? devEUI, int year, int month) =>
        {
            lock (store.Lock)
                return store.FindDevice(devEUI ?? "") is { } d ? store.HourlyAverages(d, year, month).ToList() : [];
        });

        reports.MapGet("reports/overflows", () => { lock (store.Lock) return store.Overflows().ToList(); });
        reports.MapGet("reports/min-max", () => { lock (store.Lock) return store.MinMax().ToList(); });

        reports.MapGet("pdf/hourly-temperatures/{devEUI}", (string devEUI, int year, int month, int day) =>
        {
            lock (store.Lock)
            {
                if (store.FindDevice(devEUI) is not { } d)
                {
                    return Results.NotFound();
                }

                var rows = store.HourlyAverages(d, year, month).Where(h => h.Day == day)
                    .Select(h => $"{h.Hour:00}h      {h.MinTemperature,8:N2} {h.AvgTemperature,8:N2} {h.MaxTemperature,8:N2}");
                var pdf = Pdf.Write($"Temperature po satima - {d.Name} - {day:00}.{month:00}.{year}",
                    ["Cas         Min   Prosek      Max", .. rows]);
                return Results.File(pdf, "application/pdf", $"{d.DevEUI}-{year}-{month:00}-{day:00}.pdf");
            }
        });

        reports.MapGet("pdf/overflows", (int month) =>
        {
            lock (store.Lock)
            {
                var rows = store.Overflows().Where(o => o.Timestamp.Month == month)
                    .Select(o => $"{o.Timestamp:dd.MM.yyyy HH:mm}  {o.DeviceName,-20} {o.Temperature,7:N2} {o.TemperatureOverflow,7:N2} {o.Humidity,7:N2} {o.HumidityOverflow,7:N2}");
                var pdf = Pdf.Write($"Prekoracenja - mesec {month}",
                    ["Vreme             Naziv                  Temp.  Prek.  Vlaz.  Prek.", .. rows]);
                return Results.File(pdf, "application/pdf", $"overflows-{month:00}.pdf");
            }
        });
    }
}

public record CalibrationRequest(decimal CurrentTemperature);

public record IntervalRequest(int Interval);
