/*
 * Edits and saves a device's calibration value in a dialog. The text field reads and writes
 * Content.Calibration as an invariant-culture string. Calibrate sends the device's DevEUI with
 * that value to the API. The dialog closes only when that call succeeds; a failure shows a toast
 * and leaves it open.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Services;

namespace TempTrack.UI.Components;

public partial class CalibrationDialog : IDialogContentComponent<DeviceEditModel>
{
    [Inject]
    private ApiClient ApiClient { get; set; } = default!;

    [Inject]
    private IToastService ToastService { get; set; } = default!;

    [Parameter]
    public DeviceEditModel? Content { get; set; }

    [CascadingParameter]
    public FluentDialog Dialog { get; set; } = default!;


    private async Task Calibrate()
    {
        try
        {
            await ApiClient.CalibrateDevice(Content!.DevEUI, Content.Calibration);
            await Dialog.CloseAsync();
        }
        catch (Exception)
        {
            ToastService.ShowError("Neuspešno čuvanje kalibracije. Pokušajte ponovo.");
        }
    }

    /// <summary>
    /// A null value sets 0, and text that fails to parse is ignored, so with 1.5 stored, typing
    /// "abc" keeps 1.5.
    /// </summary>
    private void SetCalibrationValue(string? value)
    {
        try
        {
            // Parses with the invariant culture, so the dot that the field's pattern asks for is
            // the decimal separator.
            Content!.Calibration = decimal.Parse(value ?? "0", CultureInfo.InvariantCulture);
        }
        catch { }
    }

    private string? GetCalibrationValue => Content!.Calibration.ToString(CultureInfo.InvariantCulture);
}
