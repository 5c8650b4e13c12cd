/*
 * Holds the state and data loading behind the hourly report page. On initialization it fetches the
 * devices, keeps the active ones sorted by name, selects the first one and loads its report.
 * Changing the device or the date through the bound properties reloads the report. Print requests
 * a PDF for the chosen day and streams it to the browser for download.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.JSInterop;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Services;

namespace TempTrack.UI.Pages.Reports;

[Authorize]
[Route("/reports/hourly-report")]
public partial class HourlyReport : ComponentBase
{
    private string _selectedDevice;
    private bool _isPdfGenerating;

    public string SelectedDevice
    {
        get => _selectedDevice;

        set
        {
            _selectedDevice = value;
            // GetReport is not awaited, so the setter returns at once; the rows arrive later
            // through GetReport's own StateHasChanged.
            GetReport();
            StateHasChanged();
        }
    }

    private DateTime? _date = DateTime.Today;

    public DateTime? Date
    {
        get => _date;
        set
        {
            _date = value;
            GetReport();
            StateHasChanged();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // A null device list becomes an empty array; in that case the selected device stays null.
        _devices = (await ApiClient.GetAllDevices())?
            .Where(x => x.IsActive)
            .OrderBy(x => x.Name)
            .ToArray() ?? [];

        // This assignment already starts one load through the setter, and the awaited call below
        // starts a second load for the same device and date.
        SelectedDevice = _devices.FirstOrDefault()?.DevEUI;

        await GetReport();
    }

    private IEnumerable<DeviceInfo> _devices = [];

    private async Task GetReport()
    {
        // A date picker cleared to null leaves no day to show.
        if (_date == null)
        {
            _dataSource = [];
            return;
        }

        var device = _selectedDevice;
        var date = _date.Value;
        // The API returns a whole month of rows; for the 14th, only the rows whose Day is 14 are
        // kept.
        var report = await ApiClient.GetHourlyReport(device, date.Year, date.Month);

        // A change of sensor or date while this load ran has started a newer load, whose rows win.
        if (device != _selectedDevice || date != _date)
        {
            return;
        }

        _dataSource = report?.Where(x => x.Day == date.Day).ToArray() ?? [];

        StateHasChanged();
    }

    private async Task Print()
    {
        if (_isPdfGenerating)
        {
            return;
        }

        try
        {
            _isPdfGenerating = true;

            // If the date is null, _date.Value throws inside the try block, and the catch shows
            // the error toast.
            var response = await ApiClient.GeneratePdf($"pdf/hourly-temperatures/{_selectedDevice}?year={_date.Value.Year}&month={_date.Value.Month}&day={_date.Value.Day}");

            using var ms = new MemoryStream(response);
            using var streamRef = new DotNetStreamReference(stream: ms, leaveOpen: false);
            // The JavaScript function is looked up by name in the browser; with leaveOpen false,
            // disposing the stream reference also disposes the memory stream.
            await JsRuntime.InvokeVoidAsync("downloadFileFromStream", $"Evidencija temperature {_selectedDevice} {_date:yyyy-MM-dd}.pdf", streamRef);
        }
        catch
        {
            ToastService.ShowError("Greška prilikom generisanja PDF dokumenta.");
        }
        finally
        {
            // The flag is reset whether the download succeeded or failed, so the button becomes
            // usable again.
            _isPdfGenerating = false;
        }
    }

    [Inject] private IToastService ToastService { get; set; }
    [Inject] private IJSRuntime JsRuntime { get; set; }
    [Inject] private ApiClient ApiClient { get; set; }
    private HourlyAverageView[] _dataSource = [];
}
