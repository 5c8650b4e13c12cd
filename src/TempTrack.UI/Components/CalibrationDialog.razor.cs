using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Services;

namespace TempTrack.UI.Components;

public partial class CalibrationDialog : IDialogContentComponent<DeviceEditModel>
{
    [Inject]
    private ApiClient ApiClient { get; set; } = default!;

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
        { }
    }

    /// <summary>
    /// Input that fails to parse leaves the previous value; empty input becomes 0.
    /// </summary>
    private void SetCalibrationValue(string? value)
    {
        try
        {
            // Parses with the current culture, so "21.5" may be rejected where the decimal
            // separator is a comma.
            Content!.Calibration = decimal.Parse(value ?? "0");
        }
        catch { }
    }

    private string? GetCalibrationValue => Content!.Calibration.ToString();
}
