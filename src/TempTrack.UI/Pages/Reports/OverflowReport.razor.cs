/*
 * Loads the overflow report once when the page starts and keeps it in a field, exposing only rows
 * whose timestamp month matches the selected month. A download action asks the API for that
 * month's PDF and passes the bytes to a JavaScript download function. Failures in either step show
 * an error toast instead of propagating.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.JSInterop;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Services;

namespace TempTrack.UI.Pages.Reports;

[Authorize]
public partial class OverflowReport : ComponentBase
{
    private IQueryable<TemperatureAndHumidityOverflowsView>? _dataSource;


    private IQueryable<TemperatureAndHumidityOverflowsView> DataSource
    {
        get
        {
            // Only the month is compared, so rows from every year with that month match. Before
            // loading or after a failed load the source is null, and an empty set is returned.
            return _dataSource?.Where(x => x.Timestamp.Month == int.Parse(_selectedMonth)).ToArray().AsQueryable() ?? 
                Array.Empty<TemperatureAndHumidityOverflowsView>().AsQueryable();
        }  
    }


    [Inject]
    private IToastService ToastService { get; set; } = default!;

    /// <summary>
    /// Held as a string, such as "3" for March, and used for filtering, the PDF query and the file
    /// name.
    /// </summary>
    private string _selectedMonth = DateTime.Now.Month.ToString();

    [Inject]
    private ApiClient ApiClient { get; set; } = default!;

    [Inject]
    private IJSRuntime JsRuntime { get; set; } = default!;

    private bool _isPdfGenerating;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            _dataSource = (await ApiClient.GetOverflowsReport()).AsQueryable();
        }
        catch (Exception)
        {
            ToastService.ShowError("Greška prilikom učitavanja izveštaja.");
        }
    }

    /// <summary>
    /// Downloads the chosen month's overflows as a PDF, as HourlyReport.Print does for a day.
    /// </summary>
    private async Task Download()
    {
        // Ignores clicks while a PDF is being generated.
        if (_isPdfGenerating)
        {
            return;
        }

        try
        {
            _isPdfGenerating = true;
            var response = await ApiClient.GeneratePdf($"pdf/overflows?month={_selectedMonth}");

            using var ms = new MemoryStream(response);
            using var streamRef = new DotNetStreamReference(stream: ms, leaveOpen: false);
            await JsRuntime.InvokeVoidAsync("downloadFileFromStream", $"Prekoračenja {_selectedMonth}.pdf", streamRef);
        }
        catch
        {
            ToastService.ShowError("Greška prilikom generisanja PDF dokumenta.");
        }
        finally
        {
            // Resetting here lets the user retry after a failed request.
            _isPdfGenerating = false;
        }
    }
}
