using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Services;

namespace TempTrack.UI.Pages.Reports;

[Authorize]
public partial class MinMaxReport : ComponentBase
{
    /// <summary>
    /// Null until the report loads, and it stays null when loading fails, so DataSource then gives
    /// no rows.
    /// </summary>
    private IQueryable<MinAndMaxValuesView>? _dataSource;

    /// <summary>
    /// The rows of the chosen month, as OverflowReport filters its rows.
    /// </summary>
    private IQueryable<MinAndMaxValuesView> DataSource =>
        _dataSource?.Where(x => x.Date.Month == int.Parse(_selectedMonth)).ToArray().AsQueryable() ??
        Array.Empty<MinAndMaxValuesView>().AsQueryable();

    [Inject]
    private IToastService ToastService { get; set; } = default!;

    /// <summary>
    /// This is the month number as text with no leading zero, e.g. "3" for March. DataSource parses
    /// it and keeps rows of that month in any year.
    /// </summary>
    private string _selectedMonth = DateTime.Now.Month.ToString();

    [Inject]
    private ApiClient ApiClient { get; set; } = default!;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            _dataSource = (await ApiClient.GetMinMaxReport()).AsQueryable();
        }
        catch (Exception)
        {
            ToastService.ShowError("Greška prilikom učitavanja izveštaja.");
        }
    }
}
