/*
 * Wraps an injected HttpClient, mapping each backend endpoint for devices, alerts, accounts,
 * users, roles and reports to one method. The methods use relative paths, which resolve against
 * the HttpClient's base address. GET methods use GetFromJsonAsync, which throws on a non-success
 * status and deserializes the body; the null-forgiving operator only silences nullable warnings,
 * so a JSON null body still yields null. Write methods differ: some return the raw
 * HttpResponseMessage for the caller to check, some discard it, and those that read a result call
 * EnsureSuccessStatusCode first.
 */
using System.Net.Http.Json;
using System.Text;
using System.Text.Json.Nodes;
using TempTrack.ApiContracts.DTOs;

namespace TempTrack.UI.Services;

internal class ApiClient
{
    /// <summary>
    /// The single client every method sends through; the class holds no other state.
    /// </summary>
    private readonly HttpClient _http;

    public ApiClient(HttpClient http)
    {
        _http = http;
    }

    public Task<IEnumerable<DeviceCard>> GetCards()
    {
        return _http.GetFromJsonAsync<IEnumerable<DeviceCard>>("devices/cards")!;
    }

    public Task<IEnumerable<DeviceInfo>> GetAllDevices()
    {
        return _http.GetFromJsonAsync<IEnumerable<DeviceInfo>>("devices")!;
    }

    public Task<DeviceEditModel> GetDeviceForEdit(string devEUI)
    {
        return _http.GetFromJsonAsync<DeviceEditModel>($"devices/{devEUI}")!;
    }

    public Task<IEnumerable<DeviceModel>> GetDeviceModels()
    {
        return _http.GetFromJsonAsync<IEnumerable<DeviceModel>>("device-models")!;
    }

    /// <summary>
    /// Sends {"currentTemperature": value} and reads the calibration number from the reply; for
    /// example, a body {"calibration": 0.5} returns 0.5. A missing calibration property makes the
    /// indexer return null and the GetValue call throw.
    /// </summary>
    public async Task<decimal> CalibrateDevice(string devEUI, decimal currentTemperature)
    {
        var response = await _http.PutAsJsonAsync(
            $"devices/{devEUI}/calibrate", new { currentTemperature });

        response.EnsureSuccessStatusCode();

        var result = (await response.Content.ReadFromJsonAsync<JsonNode>())!;
        return result["calibration"]!.GetValue<decimal>();
    }
    
    public Task ResetCalibration(string devEUI)
    {
        // The response is not inspected, so a failure status still completes the task normally and
        // only transport errors surface. The same holds for the other methods that return a plain
        // Task.
        return _http.PutAsJsonAsync($"devices/{devEUI}/reset-calibration", new { });
    }
    
    public Task SetReportingInterval(string devEUI, int interval)
    {
        return _http.PutAsJsonAsync($"devices/{devEUI}/reporting-interval", new { interval });
    }

    public Task UpdateDevice(DeviceEditModel model)
    {
        return _http.PutAsJsonAsync($"devices/{model.DevEUI}", model);
    }

    public Task<SensorDetails> GetSensorDetails(string devEUI)
    {
        return _http.GetFromJsonAsync<SensorDetails>($"devices/{devEUI}/values")!;
    }

    public Task<IEnumerable<AlertChannel>> GetAlertChannels()
    {
        return _http.GetFromJsonAsync<IEnumerable<AlertChannel>>("alerts/channels")!;
    }

    public Task<IEnumerable<Alert>> GetAlerts()
    {
        return _http.GetFromJsonAsync<IEnumerable<Alert>>("alerts")!;
    }

    /// <summary>
    /// The Guid? result is always non-null when the method returns; a failure throws either at
    /// EnsureSuccessStatusCode or when the id property is missing.
    /// </summary>
    public async Task<Guid?> CreateAlert(Alert alert)
    {
        var response = await _http.PostAsJsonAsync("alerts", alert);
        response.EnsureSuccessStatusCode();
        
        var result = (await response.Content.ReadFromJsonAsync<JsonNode>())!;
        return result["id"]!.GetValue<Guid>();
    }

    public Task UpdateAlert(Alert alert)
    {
        return _http.PutAsJsonAsync($"alerts/{alert.Id}", alert);
    }

    public Task TestAlert(Guid id)
    {
        // Posts an empty JSON object as the body, since JsonContent.Create(new { }) serializes to
        // {}.
        return _http.PostAsync($"alerts/{id}/test", JsonContent.Create(new { }));
    }

    public Task<Alert> GetAlertById(Guid id)
    {
        return _http.GetFromJsonAsync<Alert>($"alerts/{id}")!;
    }

    public Task Login(string username, string password)
    {
        // Credentials go as a JSON object with username and password properties; the response is
        // discarded, so a rejected login does not throw here.
        return _http.PostAsJsonAsync("login?useCookies=true", new { username, password });
    }

    public Task<UserInfo> GetUserInfo()
    {
        return _http.GetFromJsonAsync<UserInfo>("account/info")!;
    }

    /// <summary>
    /// Both ResetPassword overloads return the raw response so callers can branch on its status.
    /// This one posts only the email; the other posts the email, reset code and new password.
    /// </summary>
    public Task<HttpResponseMessage> ResetPassword(string email)
    {
        return _http.PostAsJsonAsync("forgotPassword", new { email });
    }

    public Task<HttpResponseMessage> ResetPassword(string email, string resetCode, string newPassword)
    {
        return _http.PostAsJsonAsync("resetPassword", new { email, resetCode, newPassword });
    }

    public async Task Logout()
    {
        // Builds the {} body by hand with an explicit UTF-8 JSON content type; the response is
        // discarded.
        var emptyContent = new StringContent("{}", Encoding.UTF8, "application/json");
        await _http.PostAsync("account/signout", emptyContent);
    }

    public Task<HttpResponseMessage> RegisterAccount(RegistrationModel registrationModel)
    {
        return _http.PostAsJsonAsync("account/register", registrationModel);
    }

    public Task<IEnumerable<UserInfo>> GetUsers()
    {
        return _http.GetFromJsonAsync<IEnumerable<UserInfo>>("users")!;
    }

    public Task<IEnumerable<Role>> GetRoles()
    {
        return _http.GetFromJsonAsync<IEnumerable<Role>>("roles")!;
    }

    public Task<HttpResponseMessage> UpdateUser(UserInfo user)
    {
        return _http.PutAsJsonAsync($"users/{user.Id}", user);
    }

    public Task<IEnumerable<MinAndMaxValuesView>> GetMinMaxReport()
    {
        return _http.GetFromJsonAsync<IEnumerable<MinAndMaxValuesView>>("reports/min-max")!;
    }

    public Task<IEnumerable<TemperatureAndHumidityOverflowsView>> GetOverflowsReport()
    {
        return _http.GetFromJsonAsync<IEnumerable<TemperatureAndHumidityOverflowsView>>("reports/overflows")!;
    }

    public Task<IEnumerable<HourlyAverageView>> GetHourlyReport(string devEUI, int year, int month)
    {
        // Query values are interpolated as they stand, without URL-escaping. For devEUI A1, year y
        // and month 3, the path reads reports/hourly-averages?DevEUI=A1&year=y&month=3.
        return _http.GetFromJsonAsync<IEnumerable<HourlyAverageView>>($"reports/hourly-averages?DevEUI={devEUI}&year={year}&month={month}")!;
    }

    /// <summary>
    /// Fetches a caller-supplied URL, relative or absolute, as raw bytes; GetByteArrayAsync throws
    /// on a non-success status.
    /// </summary>
    public Task<byte[]> GeneratePdf(string url)
    {
        return _http.GetByteArrayAsync(url);
    }
}
