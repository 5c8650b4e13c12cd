/*
 * Loads alerts and alert channels from the API when the page initializes, and shows an error toast
 * if either call throws. Editing an alert opens a side panel; unless that panel is cancelled, both
 * lists are reloaded by rerunning initialization.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Components;
using TempTrack.UI.Services;

namespace TempTrack.UI.Pages;

[Authorize(Roles = "ResponsibleUser")]
public partial class AlertsPage
{
    #region Injections

    [Inject]
    private IDialogService DialogService { get; set; } = default!;

    [Inject]
    private IToastService ToastService { get; set; } = default!;

    [Inject]
    private ApiClient ApiClient { get; set; } = default!;

    #endregion

    private IEnumerable<Alert>? _alerts;
    private IEnumerable<AlertChannel> _alertChannels = [];
    private readonly PaginationState _paginationState = new() { ItemsPerPage = 10 };

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Alerts are fetched before channels, so a failing channel call keeps the newly loaded
            // alerts and leaves channels at their previous value.
            _alerts = await ApiClient.GetAlerts();
            _alertChannels = await ApiClient.GetAlertChannels();
        }
        catch (Exception)
        {
            ToastService.ShowError("Neuspješno učitavanje podataka. Pokušajte ponovo.");
        }
    }

    private async Task OpenDialog(Alert alert)
    {
        DialogParameters parameters = new()
        {
            Title = "Podesi alarm",
            Width = "400px",
            PrimaryAction = null,
            SecondaryAction = null
        };

        var dialog = await DialogService.ShowPanelAsync<AlertEditDialog>(alert, parameters);
        var dialogResult = await dialog.Result;

        // A cancelled panel skips the reload, leaving the current lists untouched.
        if (dialogResult.Cancelled == false)
        {
            await OnInitializedAsync();
        }
    }
}
