/*
 * Loads an alert for editing in a dialog, lets the user pick its devices and notification channel,
 * and saves or test-sends it through the API client. Device and channel lists are fetched once at
 * initialization. The alert is refetched by the passed content's id whenever parameters are set,
 * so edits act on that fetched copy. Save and Test share the busy-flag array and the timed message
 * banner.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using System.Linq.Expressions;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Services;

namespace TempTrack.UI.Components;

public partial class AlertEditDialog : IDialogContentComponent<Alert>
{
    [Inject]
    private ApiClient ApiClient { get; set; } = default!;


    private Alert? _model;
    private string? _message;

    private IEnumerable<DeviceInfo>   _devices  = [];
    private IEnumerable<AlertChannel> _channels = [];

    /// <summary>
    /// Slot 0 marks the Test button busy and slot 1 the Save button.
    /// </summary>
    private bool[] _busyButtons = new bool[2];
    private MessageIntent _intent = MessageIntent.Success;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            _devices = await ApiClient.GetAllDevices();

            var channels = (await ApiClient.GetAlertChannels()).ToList();
            // The placeholder goes first so the channel picker has a no-choice entry; if a request
            // throws, any list not yet assigned stays empty.
            channels.Insert(0, AlertChannel.Empty("- Izaberite kanal -"));

            _channels = channels;
        }
        catch
        {
            await ShowErrorMessage("Neuspešno učitavanje podataka. Pokušajte ponovo.");
        }
    }


    [Parameter]
    public Alert? Content { get; set; }

    [CascadingParameter]
    public FluentDialog Dialog { get; set; } = default!;

    protected override async Task OnParametersSetAsync()
    {
        try
        {
            // A null Content throws here and ends in the error banner, leaving _model null.
            _model = await ApiClient.GetAlertById(Content!.Id);
        }
        catch
        {
            await ShowErrorMessage("Neuspešno učitavanje podataka. Pokušajte ponovo.");
        }
    }

    private bool IsSelected(DeviceInfo device)
    {
        return _model?.Devices.Contains(device.DevEUI) ?? false;
    }
    /// <summary>
    /// Checkbox handler: adds or removes the device's DevEUI in the alert's list, and does nothing
    /// while the alert is not loaded.
    /// </summary>
    private void SelectDevice(bool isSelected, DeviceInfo device)
    {
        if (isSelected)
        {
            _model?.Devices.Add(device.DevEUI);
            return;
        }

        _model?.Devices.Remove(device.DevEUI);
    }


    /// <summary>
    /// Null when the alert is not loaded or no channel's Id matches its Implementation.
    /// </summary>
    private AlertChannel? GetSelectedChannel
        => _channels.FirstOrDefault(x => x.Id == _model?.Implementation);

    private void SetSelectedChannel(AlertChannel channel)
        => _model!.Implementation = channel.Id;

    private async Task Save()
    {
        try
        {
            _busyButtons[1] = true;

            // An empty id means a new alert, so it is created and the returned id kept on the
            // model; otherwise the existing alert is updated.
            if (_model!.Id == Guid.Empty)
            {
                _model.Id = (await ApiClient.CreateAlert(_model)).Value;
            }
            else
            {
                await ApiClient.UpdateAlert(_model);
            }

            // Cleared before the banner renders, so the button shows idle while the message is
            // visible; the finally block covers the failure path.
            _busyButtons[1] = false;
            await ShowSuccessMessage("Podaci uspešno sačuvani.");
            // Runs only after the two-second banner delay, and passes true as the dialog result to
            // mark a successful save.
            await Dialog.CloseAsync(true);
        }
        catch
        {
            await ShowErrorMessage("Neuspešno čuvanje podataka. Pokušajte ponovo.");
        }
        finally
        {
            _busyButtons[1] = false;
        }
    }

    private async Task Test()
    {
        try
        {
            _busyButtons[0] = true;
            await ApiClient.TestAlert(_model!.Id);
            _busyButtons[0] = false;
            await ShowSuccessMessage("Test uspešno poslat. Proverite izabrani kanal za obaveštenja.");
        }
        catch
        {
            await ShowErrorMessage("Neuspešno slanje testa. Pokušajte ponovo.");
        }
        finally
        {
            _busyButtons[0] = false;
        }
    }

    private async Task ShowSuccessMessage(string message)
    {
        _message = message;
        _intent = MessageIntent.Success;
        StateHasChanged();
        await Task.Delay(2000);
        // The message is cleared without requesting a render, so the banner disappears on the next
        // render.
        _message = null;
    }

    private async Task ShowErrorMessage(string message)
    {
        _message = message;
        _intent = MessageIntent.Error;
        StateHasChanged();
        await Task.Delay(5000);
        _message = null;
    }

}
