/*
 * Edits one device inside a Fluent UI dialog and builds its whole form in code rather than in
 * markup. OnInitializedAsync loads the list of device models and puts a placeholder entry first.
 * OnParametersSetAsync then loads the editable record by the DevEUI of the dialog's Content, and
 * until that record exists nothing renders. Every input writes straight into _model through its
 * ValueChanged callback. Save sends the whole model through OnValidSubmit, while the calibration,
 * reset and reporting-interval buttons call the API on their own, right away. All four actions
 * share one message bar through _message and _intent, and each has its own busy flag.
 */
using System.Globalization;
using System.Linq.Expressions;
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using TempTrack.ApiContracts.DTOs;
using TempTrack.UI.Services;

namespace TempTrack.UI.Components
{
    /// <summary>
    /// Dialog content component: the dialog host supplies Content and cascades the FluentDialog. Of
    /// DeviceInfo only DevEUI is read, and it keys the load and every command call.
    /// </summary>
    public class DeviceEditDialog : ComponentBase, IDialogContentComponent<DeviceInfo>
    {
        /// <summary>
        /// Set from the data the dialog was opened with. OnParametersSetAsync reads Content.DevEUI
        /// inside its try, so a null Content ends in that catch and shows the error toast.
        /// </summary>
        [Parameter]
        public DeviceInfo Content { get; set; }

        /// <summary>
        /// Cascaded by the surrounding FluentDialog; both Save and the cancel button close the
        /// dialog through it.
        /// </summary>
        [CascadingParameter]
        public FluentDialog Dialog { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private ApiClient ApiClient { get; set; }

        /// <summary>
        /// Editable copy of the device, null until OnParametersSetAsync loads it. BuildRenderTree
        /// draws nothing while it is null, and all bound inputs read from and write into it.
        /// </summary>
        private DeviceEditModel _model;
        /// <summary>
        /// Starts empty so the model select can render before OnInitializedAsync replaces it with
        /// the loaded list and its leading placeholder.
        /// </summary>
        private IEnumerable<DeviceModel> _deviceModels = [];

        /// <summary>
        /// One busy flag per action, so each button shows its own loading state. The matching
        /// method returns early on a repeat click while its request and its message delay are still
        /// running.
        /// </summary>
        bool _isCalibrating;
        bool _isResettingCalibration;
        bool _isSettingReportingInterval;
        bool _isSaving;
        /// <summary>
        /// Text of the message bar; null hides the bar. All four actions share it, so a newer
        /// message overwrites one that is still showing.
        /// </summary>
        private string _message;
        /// <summary>
        /// Chooses the look of the message bar; ShowSuccessMessage and ShowErrorMessage set it
        /// together with _message.
        /// </summary>
        private MessageIntent _intent = MessageIntent.Success;

        /// <summary>
        /// Finds the list entry whose Id equals _model.ModelId. FirstOrDefault yields null when
        /// nothing matches, and the select then gets null as its selected option.
        /// </summary>
        private DeviceModel GetSelectedDeviceModel => _deviceModels.FirstOrDefault(x => x.Id == _model.ModelId);

        private void SetDeviceModel(DeviceModel model)
        {
            // A null option clears ModelId through the null-conditional; otherwise the chosen
            // entry's Id is copied. Only the id is kept in the model, not the object.
            _model.ModelId = model?.Id;
        }

        // Render the edit form once the device data is loaded
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing renders until the device data has loaded. If the first load fails, _model
            // stays null and the dialog body stays empty, with only the toast shown.
            if (_model == null)
            {
                return;
            }

            // The message bar is drawn above the form only while a message is set. AllowDismiss is
            // false, so the bar goes away only when _message is cleared and the component renders
            // again.
            if (_message != null)
            {
                // Sequence numbers are fixed literals that Blazor uses to match frames between
                // renders. Each must stay the same for its place in the code and rise through the
                // method; gaps are allowed. New frames should take unused numbers instead of
                // shifting the existing ones.
                builder.OpenComponent<FluentMessageBar>(0);
                builder.AddComponentParameter(1, "Intent", _intent);
                builder.AddComponentParameter(2, "AllowDismiss", false);
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(message => message.AddContent(4, _message)));
                builder.CloseComponent();
            }

            builder.OpenComponent<FluentEditForm>(5);
            builder.AddComponentParameter(6, "Model", _model);
            // OnValidSubmit runs Save only after the form's validation passes; the Save button
            // further down is the form's only submit button.
            builder.AddComponentParameter(7, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, Save));
            // The EditContext argument of this child content is not used; the fields bind to
            // _model directly.
            builder.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                // Connects the FluentValidation rules for the model to the form's EditContext.
                // Those rules decide whether OnValidSubmit fires and what the message under the
                // name field says.
                form.OpenComponent<FluentValidationValidator>(9);
                form.CloseComponent();

                form.OpenComponent<FluentStack>(11);
                form.AddComponentParameter(12, "Orientation", Orientation.Vertical);
                form.AddComponentParameter(13, "Width", "100%");
                form.AddComponentParameter(14, "VerticalGap", 4);
                form.AddAttribute(15, "ChildContent", (RenderFragment)(fields =>
                {
                    // Device identifier (read only)
                    fields.OpenComponent<FluentTextField>(16);
                    // Read-only, yet bound like the other fields; it shows the DevEUI that every
                    // API call in this component sends.
                    fields.AddComponentParameter(17, "ReadOnly", true);
                    fields.AddComponentParameter(18, "Label", "Dev EUI");
                    fields.AddComponentParameter(19, "Style", "width: 100%");
                    fields.AddComponentParameter(20, "Value", _model.DevEUI);
                    fields.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.DevEUI = value));
                    // ValueExpression tells the input which model property it edits. The
                    // EditContext uses it to track that field's state for validation.
                    fields.AddComponentParameter(22, "ValueExpression", (Expression<Func<string>>)(() => _model.DevEUI));
                    fields.CloseComponent();

                    // Device name
                    fields.OpenComponent<FluentTextField>(24);
                    fields.AddComponentParameter(25, "Label", "Naziv");
                    fields.AddComponentParameter(26, "Style", "width: 100%");
                    fields.AddComponentParameter(27, "AutoComplete", "false");
                    // Immediate pushes each keystroke into _model.Name instead of waiting for the
                    // field to lose focus.
                    fields.AddComponentParameter(28, "Immediate", true);
                    fields.AddComponentParameter(29, "Spellcheck", false);
                    fields.AddComponentParameter(30, "Value", _model.Name);
                    fields.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Name = value));
                    fields.AddComponentParameter(32, "ValueExpression", (Expression<Func<string>>)(() => _model.Name));
                    fields.CloseComponent();

                    fields.OpenComponent<FluentValidationMessage<string>>(34);
                    // Uses the same expression the name field is bound with, so validation
                    // messages for Name appear right under that field.
                    fields.AddComponentParameter(35, "For", (Expression<Func<string>>)(() => _model.Name));
                    fields.CloseComponent();

                    // Device model
                    fields.OpenComponent<FluentSelect<DeviceModel>>(37);
                    // Items include the placeholder that OnInitializedAsync inserts at index 0.
                    fields.AddComponentParameter(38, "Items", _deviceModels);
                    fields.AddComponentParameter(39, "Label", "Model");
                    fields.AddComponentParameter(40, "Style", "width: 100%");
                    fields.AddComponentParameter(41, "OptionText", (Func<DeviceModel, string>)(o => o.Name));
                    // Recomputed on each render from _model.ModelId, and changes come back through
                    // SetDeviceModel. The selection therefore follows the id, not an object
                    // reference.
                    fields.AddComponentParameter(42, "SelectedOption", GetSelectedDeviceModel);
                    fields.AddComponentParameter(43, "SelectedOptionChanged", EventCallback.Factory.Create<DeviceModel>(this, SetDeviceModel));
                    fields.CloseComponent();

                    // Calibration
                    fields.OpenComponent<FluentStack>(45);
                    fields.AddComponentParameter(46, "Orientation", Orientation.Vertical);
                    fields.AddAttribute(47, "ChildContent", (RenderFragment)(section =>
                    {
                        section.OpenComponent<FluentLabel>(48);
                        section.AddAttribute(49, "ChildContent", (RenderFragment)(label => label.AddContent(50, "Faktor kalibracije")));
                        section.CloseComponent();

                        section.OpenComponent<FluentStack>(52);
                        section.AddComponentParameter(53, "Orientation", Orientation.Horizontal);
                        section.AddComponentParameter(54, "Style", "width: 100%");
                        section.AddAttribute(55, "ChildContent", (RenderFragment)(row =>
                        {
                            row.OpenComponent<FluentTextField>(56);
                            // HTML pattern for an optional sign, digits and an optional dot part,
                            // such as "-2.5" or ".5". The browser checks it, while
                            // SetCalibrationValue does its own parsing of whatever reaches it.
                            row.AddComponentParameter(57, "Pattern", "[-+]?\\d*\\.?\\d+");
                            row.AddComponentParameter(58, "Style", "width: 100%");
                            row.AddComponentParameter(59, "Placeholder", "Unesite referentnu temperaturu");
                            // Recomputed from _model.Calibration on each render through
                            // GetCalibrationValue rather than stored as separate text.
                            row.AddComponentParameter(60, "Value", GetCalibrationValue);
                            row.AddComponentParameter(61, "ValueChanged", EventCallback.Factory.Create<string>(this, SetCalibrationValue));
                            row.AddComponentParameter(62, "ValueExpression", (Expression<Func<string>>)(() => GetCalibrationValue));
                            row.CloseComponent();

                            row.OpenComponent<FluentButton>(64);
                            row.AddComponentParameter(65, "IconStart", new Icons.Regular.Size24.Checkmark());
                            row.AddComponentParameter(66, "Appearance", Appearance.Stealth);
                            row.AddComponentParameter(67, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Calibrate));
                            // Loading follows _isCalibrating, which stays set through the message
                            // delay after the call.
                            row.AddComponentParameter(68, "Loading", _isCalibrating);
                            // Type Button keeps this button inside the form from submitting it, so
                            // calibrating does not also trigger validation and Save. The same
                            // holds for the other in-row buttons.
                            row.AddComponentParameter(69, "Type", ButtonType.Button);
                            row.CloseComponent();

                            row.OpenComponent<FluentButton>(71);
                            row.AddComponentParameter(72, "IconStart", new Icons.Regular.Size24.Dismiss().WithColor(Color.Error));
                            row.AddComponentParameter(73, "Appearance", Appearance.Stealth);
                            // Reset clears the calibration on the device first; the local value
                            // becomes zero only after the call succeeds.
                            row.AddComponentParameter(74, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetCalibration));
                            row.AddComponentParameter(75, "Loading", _isResettingCalibration);
                            row.AddComponentParameter(76, "Type", ButtonType.Button);
                            row.CloseComponent();
                        }));
                        section.CloseComponent();
                    }));
                    fields.CloseComponent();

                    // Reporting interval
                    fields.OpenComponent<FluentStack>(78);
                    fields.AddComponentParameter(79, "Orientation", Orientation.Vertical);
                    fields.AddAttribute(80, "ChildContent", (RenderFragment)(section =>
                    {
                        section.OpenComponent<FluentLabel>(81);
                        section.AddAttribute(82, "ChildContent", (RenderFragment)(label => label.AddContent(83, "Interval izveštavanja [min]")));
                        section.CloseComponent();

                        section.OpenComponent<FluentStack>(85);
                        section.AddComponentParameter(86, "Orientation", Orientation.Horizontal);
                        section.AddComponentParameter(87, "Style", "width: 100%");
                        section.AddAttribute(88, "ChildContent", (RenderFragment)(row =>
                        {
                            // Nullable so the field can be empty. An empty field reaches
                            // SetReportingInterval as null and is sent as 0.
                            row.OpenComponent<FluentNumberField<int?>>(89);
                            row.AddComponentParameter(90, "Style", "width: 100%");
                            row.AddComponentParameter(91, "Placeholder", "Unesite vreme u minutama");
                            row.AddComponentParameter(92, "Value", _model.ReportingInterval);
                            row.AddComponentParameter(93, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => _model.ReportingInterval = value));
                            row.AddComponentParameter(94, "ValueExpression", (Expression<Func<int?>>)(() => _model.ReportingInterval));
                            row.CloseComponent();

                            row.OpenComponent<FluentButton>(96);
                            row.AddComponentParameter(97, "IconStart", new Icons.Regular.Size24.Checkmark());
                            row.AddComponentParameter(98, "Appearance", Appearance.Stealth);
                            row.AddComponentParameter(99, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SetReportingInterval));
                            row.AddComponentParameter(100, "Loading", _isSettingReportingInterval);
                            row.AddComponentParameter(101, "Type", ButtonType.Button);
                            row.CloseComponent();
                        }));
                        section.CloseComponent();
                    }));
                    fields.CloseComponent();

                    // Temperature limits
                    fields.OpenComponent<FluentStack>(103);
                    fields.AddAttribute(104, "ChildContent", (RenderFragment)(row =>
                    {
                        row.OpenComponent<FluentStack>(105);
                        row.AddComponentParameter(106, "Orientation", Orientation.Vertical);
                        row.AddAttribute(107, "ChildContent", (RenderFragment)(cell =>
                        {
                            cell.OpenComponent<FluentNumberField<decimal?>>(108);
                            cell.AddComponentParameter(109, "Label", "Min. temperatura [°C]");
                            // Min and Max are passed as text. The minimum-temperature field takes
                            // -30 to 50, and so does the maximum field below.
                            cell.AddComponentParameter(110, "Min", "-30");
                            cell.AddComponentParameter(111, "Max", "50");
                            cell.AddComponentParameter(112, "Style", "width: 100%");
                            cell.AddComponentParameter(113, "Value", _model.MinTemperature);
                            cell.AddComponentParameter(114, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => _model.MinTemperature = value));
                            cell.AddComponentParameter(115, "ValueExpression", (Expression<Func<decimal?>>)(() => _model.MinTemperature));
                            cell.CloseComponent();
                        }));
                        row.CloseComponent();

                        row.OpenComponent<FluentStack>(117);
                        row.AddComponentParameter(118, "Orientation", Orientation.Vertical);
                        row.AddAttribute(119, "ChildContent", (RenderFragment)(cell =>
                        {
                            cell.OpenComponent<FluentNumberField<decimal?>>(120);
                            cell.AddComponentParameter(121, "Label", "Maks. temperatura [°C]");
                            cell.AddComponentParameter(122, "Min", "-30");
                            cell.AddComponentParameter(123, "Max", "50");
                            cell.AddComponentParameter(124, "Style", "width: 100%");
                            cell.AddComponentParameter(125, "Value", _model.MaxTemperature);
                            cell.AddComponentParameter(126, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => _model.MaxTemperature = value));
                            cell.AddComponentParameter(127, "ValueExpression", (Expression<Func<decimal?>>)(() => _model.MaxTemperature));
                            cell.CloseComponent();
                        }));
                        row.CloseComponent();
                    }));
                    fields.CloseComponent();

                    // Humidity limits
                    fields.OpenComponent<FluentStack>(129);
                    fields.AddAttribute(130, "ChildContent", (RenderFragment)(row =>
                    {
                        row.OpenComponent<FluentStack>(131);
                        row.AddComponentParameter(132, "Orientation", Orientation.Vertical);
                        row.AddAttribute(133, "ChildContent", (RenderFragment)(cell =>
                        {
                            // Only an upper bound of 100 is set on the two humidity fields.
                            cell.OpenComponent<FluentNumberField<decimal?>>(134);
                            cell.AddComponentParameter(135, "Label", "Min. vlažnost [%]");
                            cell.AddComponentParameter(136, "Max", "100");
                            cell.AddComponentParameter(137, "Style", "width: 100%");
                            cell.AddComponentParameter(138, "Value", _model.MinHumidity);
                            cell.AddComponentParameter(139, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => _model.MinHumidity = value));
                            cell.AddComponentParameter(140, "ValueExpression", (Expression<Func<decimal?>>)(() => _model.MinHumidity));
                            cell.CloseComponent();
                        }));
                        row.CloseComponent();

                        row.OpenComponent<FluentStack>(142);
                        row.AddComponentParameter(143, "Orientation", Orientation.Vertical);
                        row.AddAttribute(144, "ChildContent", (RenderFragment)(cell =>
                        {
                            cell.OpenComponent<FluentNumberField<decimal?>>(145);
                            cell.AddComponentParameter(146, "Label", "Maks. vlažnost [%]");
                            cell.AddComponentParameter(147, "Max", "100");
                            cell.AddComponentParameter(148, "Style", "width: 100%");
                            cell.AddComponentParameter(149, "Value", _model.MaxHumidity);
                            cell.AddComponentParameter(150, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => _model.MaxHumidity = value));
                            cell.AddComponentParameter(151, "ValueExpression", (Expression<Func<decimal?>>)(() => _model.MaxHumidity));
                            cell.CloseComponent();
                        }));
                        row.CloseComponent();
                    }));
                    fields.CloseComponent();

                    // Visibility switch
                    fields.OpenComponent<FluentSwitch>(153);
                    fields.AddComponentParameter(154, "Style", "margin-top: 8px;");
                    // The switch toggles _model.IsActive, which is saved with the rest of the
                    // model.
                    fields.AddComponentParameter(155, "Value", _model.IsActive);
                    fields.AddComponentParameter(156, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _model.IsActive = value));
                    fields.AddComponentParameter(157, "ValueExpression", (Expression<Func<bool>>)(() => _model.IsActive));
                    fields.AddAttribute(158, "LabelTemplate", (RenderFragment)(template =>
                    {
                        template.OpenComponent<FluentLabel>(159);
                        template.AddComponentParameter(160, "Style", "margin-top: 0 !important;");
                        template.AddAttribute(161, "ChildContent", (RenderFragment)(label => label.AddContent(162, "Vidljiv")));
                        template.CloseComponent();
                    }));
                    fields.CloseComponent();

                    // Dialog buttons
                    fields.OpenComponent<FluentStack>(164);
                    fields.AddComponentParameter(165, "Style", "margin-top: 24px");
                    fields.AddAttribute(166, "ChildContent", (RenderFragment)(buttons =>
                    {
                        // The spacer takes up the free space in the row, pushing the cancel and
                        // save buttons to its end.
                        buttons.OpenComponent<FluentSpacer>(167);
                        buttons.CloseComponent();

                        buttons.OpenComponent<FluentButton>(169);
                        buttons.AddComponentParameter(170, "Appearance", Appearance.Neutral);
                        buttons.AddComponentParameter(171, "Type", ButtonType.Button);
                        // Closes with no result and without calling UpdateDevice, so unsaved edits
                        // in _model are dropped. Commands already sent by the calibration or
                        // interval buttons stay in effect.
                        buttons.AddComponentParameter(172, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Dialog.CloseAsync()));
                        buttons.AddAttribute(173, "ChildContent", (RenderFragment)(label => label.AddContent(174, "Otkaži")));
                        buttons.CloseComponent();

                        buttons.OpenComponent<FluentButton>(176);
                        buttons.AddComponentParameter(177, "Appearance", Appearance.Accent);
                        // Submit type sends the click through form validation to OnValidSubmit and
                        // Save; Loading shows _isSaving.
                        buttons.AddComponentParameter(178, "Type", ButtonType.Submit);
                        buttons.AddComponentParameter(179, "Loading", _isSaving);
                        buttons.AddAttribute(180, "ChildContent", (RenderFragment)(label => label.AddContent(181, "Sačuvaj")));
                        buttons.CloseComponent();
                    }));
                    fields.CloseComponent();
                }));
                form.CloseComponent();
            }));
            builder.CloseComponent();
        }

        // Load device models when component initializes
        protected override async Task OnInitializedAsync()
        {
            // Runs once, before the first OnParametersSetAsync. The result is copied into a List
            // so the placeholder can be inserted in front.
            List<DeviceModel> list = (await ApiClient.GetDeviceModels()).ToList();

            // Inserted at index 0 so the placeholder is the first option in the select.
            list.Insert(0, DeviceModel.EmptyWithLabel("- Izaberite model -"));
            _deviceModels = list;
        }

        // Load detailed device data when parameters are set
        protected override async Task OnParametersSetAsync()
        {
            // Runs on every parameter update. Each run replaces _model with freshly loaded data
            // and so discards unsaved edits; if a run fails, _model keeps whatever it held before.
            try
            {
                _model = await ApiClient.GetDeviceForEdit(Content.DevEUI);
            }
            catch (Exception)
            {
                // The error goes to a toast because the message bar only renders once _model
                // exists.
                ToastService.ShowError("Neuspešno učitavanje podataka");
            }
        }

        // Save device edits
        async Task Save()
        {
            // Check if already saving
            if (_isSaving)
            {
                return;
            }

            try
            {
                // The flag is set inside the try, so the finally clears it even when UpdateDevice
                // throws.
                _isSaving = true;
                await ApiClient.UpdateDevice(_model);
                _isSaving = false;
                // On success the message stays for its full delay before the dialog closes, so the
                // dialog is open for about two seconds after saving.
                await ShowSuccessMessage("Podaci uspešno sačuvani.");
                await Dialog.CloseAsync();
            }
            catch
            {
                // On failure the dialog stays open with the edits intact, so the user can submit
                // again.
                await ShowErrorMessage("Neuspešno čuvanje podataka. Pokušajte ponovo.");
            }
            finally
            {
                _isSaving = false;
            }
        }

        // Calibrate device temperature
        async Task Calibrate()
        {
            // Check if already calibrating
            if (_isCalibrating)
            {
                return;
            }

            try
            {
                // Set inside the try, so the finally clears it whatever the call does.
                _isCalibrating = true;
                // Sends the current calibration value and stores what the API returns, so the
                // field then shows the returned value instead of the typed one.
                _model.Calibration = await ApiClient.CalibrateDevice(_model.DevEUI, _model.Calibration);
                await ShowSuccessMessage("Kalibracija uspešno sačuvana.");
            }
            catch
            {
                await ShowErrorMessage("Neuspešno čuvanje kalibracije. Pokušajte ponovo.");
            }
            finally
            {
                // Cleared only after the message delay, so the button stays in loading state for
                // about two seconds on success and five on failure. Clicks during that time are
                // ignored.
                _isCalibrating = false;
            }
        }

        // Reset calibration
        async Task ResetCalibration()
        {
            // Check if already resetting calibration
            if (_isResettingCalibration)
            {
                return;
            }

            try
            {
                _isResettingCalibration = true;
                // Only the DevEUI is sent; the reset needs no value from the form.
                await ApiClient.ResetCalibration(_model.DevEUI);
                // Zeroed here only after the API call succeeds; if it throws, the field keeps its
                // previous value.
                _model.Calibration = 0m;
                await ShowSuccessMessage("Kalibracija uspešno resetovana.");
            }
            catch
            {
                await ShowErrorMessage("Neuspešno resetovanje kalibracije. Pokušajte ponovo.");
            }
            finally
            {
                // Like the other flags, cleared only after the success or error message delay has
                // run.
                _isResettingCalibration = false;
            }
        }

        // Set reporting interval
        async Task SetReportingInterval()
        {
            // Check if already setting reporting interval
            if (_isSettingReportingInterval)
            {
                return;
            }

            try
            {
                _isSettingReportingInterval = true;
                // GetValueOrDefault turns a null interval into 0. For example, an empty field
                // sends SetReportingInterval(devEUI, 0), while 15 sends 15.
                await ApiClient.SetReportingInterval(_model.DevEUI, _model.ReportingInterval.GetValueOrDefault());
                await ShowSuccessMessage("Interval izveštavanja uspešno postavljen.");
            }
            catch
            {
                await ShowErrorMessage("Neuspešno postavljanje intervala izveštavanja. Pokušajte ponovo.");
            }
            finally
            {
                // Cleared after the message delay, so the interval button ignores clicks until
                // then.
                _isSettingReportingInterval = false;
            }
        }

        // Show success message for 2 seconds
        private async Task ShowSuccessMessage(string message)
        {
            // Sets the bar's text and intent. StateHasChanged renders the bar at once, while the
            // calling handler is still awaiting.
            _message = message;
            _intent = MessageIntent.Success;
            StateHasChanged();
            // Waits 2000 ms, then clears _message without calling StateHasChanged again. The bar
            // disappears on the next render, which for a button or submit handler comes when the
            // handler's task completes.
            await Task.Delay(2000);
            _message = null;
        }

        // Show error message for 5 seconds
        private async Task ShowErrorMessage(string message)
        {
            // Same flow as ShowSuccessMessage but with the error intent, so the bar is styled as
            // an error.
            _message = message;
            _intent = MessageIntent.Error;
            StateHasChanged();
            // Waits 5000 ms before clearing, longer than the two seconds for success. The caller's
            // busy flag stays set during this time.
            await Task.Delay(5000);
            _message = null;
        }

        // Set calibration value from string input
        private void SetCalibrationValue(string value)
        {
            // Parse calibration value safely
            try
            {
                // A null value counts as zero. The string is parsed with the invariant culture,
                // so the dot that the field's pattern asks for is the decimal separator.
                _model.Calibration = decimal.Parse(value ?? "0", CultureInfo.InvariantCulture);
            }
            catch
            {
                // Ignore invalid input
            }
        }
        
        /// <summary>
        /// Formatted with the invariant culture, so the text shown round-trips through
        /// SetCalibrationValue.
        /// </summary>
        private string GetCalibrationValue => _model.Calibration.ToString(CultureInfo.InvariantCulture);
    }
}
