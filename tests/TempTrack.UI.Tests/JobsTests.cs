/*
 * Drives the UI in Chromium through the shared AppFixture, one test per job: each opens a fresh
 * page or signs in, acts on Fluent UI elements found by tag, visible text or position, and waits
 * on Playwright's retrying Expect for the Serbian messages and values the UI shows. Data is set up
 * around the UI, by posting readings with Uplink and calling the backend through ApiAs or
 * CreateUser, and mail and downlinks are checked in the backend's log. The backend keeps every
 * test's data for as long as it runs, so each test uses DevEUIs and addresses of its own and finds
 * its rows by that text.
 */
using System.Globalization;
using System.Net.Http.Json;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Playwright;
using TempTrack.ApiContracts.DTOs;
using static Microsoft.Playwright.Assertions;
using static TempTrack.UI.Tests.AppFixture;

namespace TempTrack.UI.Tests;

/// <summary>
/// One end-to-end test for each job, in headless Chromium against the UI and the backend stand-in;
/// each test posts readings for DevEUIs of its own.
/// </summary>
[Collection("app")]
public class JobsTests(AppFixture app)
{
    /// <summary>
    /// Inputs of every fluent-text-field on the page in document order, dialogs included; the
    /// indexes follow the form's layout, so a text field added above shifts every index below it.
    /// </summary>
    private static ILocator Field(IPage page, int index) => page.Locator("fluent-text-field input").Nth(index);

    /// <summary>
    /// :has-text matches a case-insensitive substring, so a short text can hit several buttons; the
    /// text goes between single quotes unescaped, so it must not hold one.
    /// </summary>
    private static ILocator Button(IPage page, string text) => page.Locator($"fluent-button:has-text('{text}')");

    private static async Task Choose(IPage page, ILocator select, string option)
    {
        await select.ClickAsync();
        // Options are matched anywhere on the page by substring, and First takes the earliest when
        // several contain the text.
        await page.Locator($"fluent-option:has-text('{option}')").First.ClickAsync();
    }

    private static async Task<string> Download(IPage page, ILocator button)
    {
        // Waiting begins before the click, so a fast download is not missed; it needs the
        // AcceptDownloads that NewPage sets.
        var download = await page.RunAndWaitForDownloadAsync(() => button.ClickAsync());
        var bytes = await File.ReadAllBytesAsync((await download.PathAsync())!);
        Assert.StartsWith("%PDF", Encoding.Latin1.GetString(bytes));
        // Latin-1 turns each byte into one character, so the string holds the file byte for byte
        // and text in an uncompressed content stream can be found with Contains.
        return Encoding.Latin1.GetString(bytes);
    }

    private static async Task SetLimits(string devEUI, string name, decimal? maxTemperature)
    {
        // Signs in as the admin for each call; the model carries only these values and MinHumidity
        // 30, and its other members keep their defaults.
        using var http = await ApiAs(AdminEmail, AdminPassword);
        (await http.PutAsJsonAsync($"devices/{devEUI}", new DeviceEditModel
        {
            DevEUI = devEUI, Name = name, MaxTemperature = maxTemperature, MinHumidity = 30, IsActive = true
        })).EnsureSuccessStatusCode();
    }

    [Fact]
    public async Task Login_shows_its_messages_refuses_a_wrong_password_and_opens_home()
    {
        var page = await app.NewPage();
        // The reason query alone picks the message, with no sign-in attempted.
        await page.GotoAsync($"{UiUrl}/account/login?reason=sessionExpired");
        await Expect(page.GetByText("Vaša sesija je istekla. Molimo prijavite se ponovo.")).ToBeVisibleAsync();
        await page.GotoAsync($"{UiUrl}/account/login?reason=confirmed");
        await Expect(page.GetByText("Uspešno ste potvrdili vaš nalog.")).ToBeVisibleAsync();

        await Button(page, "Prijavi se").ClickAsync();
        await Expect(page.GetByText("Unesite email adresu.")).ToBeVisibleAsync();
        await Expect(page.GetByText("Unesite lozinku.")).ToBeVisibleAsync();

        await page.FillAsync("input[type=email]", AdminEmail);
        await page.FillAsync("input[type=password]", "wrong-password");
        await Button(page, "Prijavi se").ClickAsync();
        await Expect(page.GetByText("Neuspešna prijava. Pokušajte ponovo.")).ToBeVisibleAsync();

        await page.FillAsync("input[type=password]", AdminPassword);
        await Button(page, "Prijavi se").ClickAsync();
        await page.WaitForURLAsync($"{UiUrl}/");
        // Reaching the root alone is not checked as enough; the profile menu's initials show the
        // admin's account was loaded.
        await Expect(page.Locator(".fluent-profile-menu")).ToContainTextAsync("AA");
    }

    [Fact]
    public async Task Registration_checks_the_rules_refuses_a_taken_email_and_is_confirmed_by_the_mailed_link()
    {
        var page = await app.NewPage();
        await page.GotoAsync($"{UiUrl}/account/register");
        // The browser itself holds back a form whose e-mail field is invalid, so that message shows as
        // the field changes.
        await Field(page, 0).FillAsync("not-an-address");
        await Field(page, 0).PressAsync("Tab");
        await Expect(page.GetByText("Email adresa nije ispravna.")).ToBeVisibleAsync();

        await Field(page, 0).FillAsync("nova@test.rs");
        // A five-character password and a different confirmation, with both names left empty, so
        // all four messages are expected at once.
        await Field(page, 1).FillAsync("12345");
        await Field(page, 2).FillAsync("54321");
        await Button(page, "Kreiraj nalog").ClickAsync();
        foreach (var message in new[] { "Lozinka mora imati najmanje 6 karaktera.", "Lozinke se ne poklapaju.", "Unesite ime.", "Unesite prezime." })
        {
            await Expect(page.GetByText(message)).ToBeVisibleAsync();
        }

        // Fills the five fields in form order: email, password, confirmation, first name and last
        // name.
        async Task Register(string email)
        {
            string[] values = [email, "tajna123", "tajna123", "Nova", "Korisnica"];
            for (var i = 0; i < values.Length; i++)
            {
                await Field(page, i).FillAsync(values[i]);
            }

            await Button(page, "Kreiraj nalog").ClickAsync();
        }

        await Register("nova@test.rs");
        await Expect(page.GetByText("Uspešno ste se registrovali.")).ToBeVisibleAsync();
        // The same address a second time: the backend answers with a validation problem on Email,
        // whose message the form shows.
        await Register("nova@test.rs");
        await Expect(page.GetByText("Email adresa nova@test.rs je već registrovana.")).ToBeVisibleAsync();

        // The mailed link points at the backend, which confirms the account and redirects to the
        // UI's login with reason=confirmed.
        await page.GotoAsync(await app.MailedLink("nova@test.rs", "confirm"));
        await page.WaitForURLAsync($"{UiUrl}/account/login?reason=confirmed");
        await Expect(page.GetByText("Uspešno ste potvrdili vaš nalog.")).ToBeVisibleAsync();
        // Signing in works only for a confirmed account, so this shows the link took effect.
        await app.SignIn("nova@test.rs", "tajna123");
    }

    [Fact]
    public async Task Forgotten_password_shows_the_typed_address_and_mails_a_reset_link()
    {
        await app.CreateUser("zaboravna@test.rs", "lozinka1");
        var page = await app.NewPage();
        await page.GotoAsync($"{UiUrl}/account/forgotten-password");
        await Expect(page.Locator("fluent-text-field")).ToHaveAttributeAsync("type", "email");

        await Button(page, "Resetuj lozinku").ClickAsync();
        await Expect(page.GetByText("Unesite email adresu.")).ToBeVisibleAsync();

        await page.FillAsync("input[type=email]", "zaboravna@test.rs");
        await Button(page, "Resetuj lozinku").ClickAsync();
        await Expect(page.GetByText("Link za resetovanje lozinke je poslat na vašu email adresu.")).ToBeVisibleAsync();
        // The backend escapes the address in the link, writing @ as %40, and the code differs each
        // time, so only the start of the link is compared.
        Assert.Contains($"{UiUrl}/account/reset-password?Email=zaboravna%40test.rs&Code=",
            await app.MailedLink("zaboravna@test.rs", "reset"));
    }

    [Fact]
    public async Task Reset_password_refuses_a_wrong_code_and_the_new_password_signs_in()
    {
        await app.CreateUser("resetka@test.rs", "lozinka1");
        // The reset is requested straight from the backend, so this test covers only the reset
        // page.
        using (var http = new HttpClient())
        {
            (await http.PostAsJsonAsync($"{ApiUrl}/forgotPassword", new { email = "resetka@test.rs" })).EnsureSuccessStatusCode();
        }

        var link = await app.MailedLink("resetka@test.rs", "reset");
        var page = await app.NewPage();

        async Task Submit(string url)
        {
            await page.GotoAsync(url);
            await Field(page, 0).FillAsync("nova-lozinka");
            await Field(page, 1).FillAsync("nova-lozinka");
            await Button(page, "Promeni lozinku").ClickAsync();
        }

        // Everything from Code= to the end is replaced, so this relies on the code being the
        // link's last parameter; the backend refuses it with a validation problem, shown as the
        // general error.
        await Submit(Regex.Replace(link, "Code=.*", "Code=WRONG"));
        await Expect(page.GetByText("Došlo je do greške prilikom promene lozinke.")).ToBeVisibleAsync();

        // The real link still works after the refused try, since the backend clears the code only
        // on a successful reset.
        await Submit(link);
        await Expect(page.GetByText("Uspešno ste promenili lozinku.")).ToBeVisibleAsync();
        await page.WaitForURLAsync($"{UiUrl}/account/login");
        await app.SignIn("resetka@test.rs", "nova-lozinka");
    }

    [Fact]
    public async Task Sign_out_from_the_profile_menu_returns_to_the_login_page()
    {
        var page = await app.SignIn();
        await page.Locator(".fluent-profile-menu").ClickAsync();
        await page.GetByText("Odjavi me").ClickAsync();
        await page.WaitForURLAsync($"{UiUrl}/account/login");
        // A protected page opened after signing out sends the browser back to login, showing the
        // sign-in cookie is gone and not just the menu.
        await page.GotoAsync($"{UiUrl}/devices");
        await page.WaitForURLAsync($"{UiUrl}/account/login");
    }

    [Fact]
    public async Task Home_shows_a_card_per_device_updates_it_live_and_opens_its_details()
    {
        const string dev = "E2E0000000000006";
        // Two readings with weak signal: temperature goes from 20 to 22.5 and humidity from 50 to
        // 45, so the card should show 2.5 rising and -5 falling.
        await Uplink(dev, 20m, 50m, rssi: -120);
        await Uplink(dev, 22.5m, 45m, rssi: -120, snr: -18);
        // Limits are set after the readings: 22.5 is over the maximum of 22, while 45 is above the
        // minimum humidity of 30, so only temperature should be marked.
        await SetLimits(dev, "E2E kartica", maxTemperature: 22);

        var page = await app.SignIn();
        // The card is found by its DevEUI, since the name only comes with SetLimits.
        var card = page.Locator("fluent-card", new() { HasText = dev });
        await Expect(card).ToContainTextAsync("E2E kartica");
        await Expect(card).ToContainTextAsync("22.5°C");
        await Expect(card.Locator("div.stack-horizontal:has(svg:has(title:text-is('Temperatura u porastu'))) > p")).ToHaveTextAsync("2.5");
        await Expect(card).ToContainTextAsync("45 %");
        await Expect(card).ToContainTextAsync("-5");
        // The readings carry no timestamp, so the backend stamps them with the time of posting.
        await Expect(card).ToContainTextAsync("Just now");
        await Expect(card.Locator("svg:has(title:text-is('Temperatura u porastu'))")).ToHaveCountAsync(1);
        await Expect(card.Locator("svg:has(title:text-is('Vlažnost vazduha u opadanju'))")).ToHaveCountAsync(1);
        await Expect(card.Locator("svg:has(title:text-is('RSSI: -120 dBm'))")).ToHaveAttributeAsync("style", new Regex("--error"));
        await Expect(card.Locator("svg:has(title:text-is('SNR: -18 dB'))")).ToHaveAttributeAsync("style", new Regex("--error"));
        await Expect(card.Locator("h1", new() { HasText = "°C" })).ToHaveAttributeAsync("style", new Regex("--error"));

        // The page is not reloaded, so the new reading must arrive live; 18 is back under 22, so
        // the error colour must go.
        await Uplink(dev, 18m, 40m, rssi: -120);
        await Expect(card).ToContainTextAsync("18°C");
        await Expect(card.Locator("h1", new() { HasText = "°C" })).Not.ToHaveAttributeAsync("style", new Regex("--error"));

        await card.ClickAsync();
        await page.WaitForURLAsync($"{UiUrl}/device/{dev}");
    }

    [Fact]
    public async Task Device_details_show_charts_and_readings_update_live_and_calibrate()
    {
        const string dev = "E2E0000000000007";
        var start = DateTimeOffset.Now.AddHours(-12);
        // Twelve readings 30 minutes apart from twelve hours ago: temperature 20 to 31 and
        // humidity 40 to 51, so the latest is 31.
        for (var i = 0; i < 12; i++)
        {
            await Uplink(dev, 20m + i, 40m + i, timestamp: start.AddMinutes(30 * i));
        }

        // A browser culture whose decimal separator is a comma: the calibration field still takes a dot.
        var page = await app.SignIn(locale: "sr-Latn-RS");
        // A DevEUI with no device shows the load failure and keeps calibration disabled.
        await page.GotoAsync($"{UiUrl}/device/E2E00000000000FF");
        await Expect(page.GetByText("Neuspešno učitavanje podataka")).ToBeVisibleAsync();
        await Expect(Button(page, "Kalibracija")).ToHaveAttributeAsync("disabled", "");

        await page.GotoAsync($"{UiUrl}/device/{dev}");
        foreach (var title in new[] { "Temperatura", "Vlažnost vazduha", "Min - Max temperatura", "Min - Max vlažnost" })
        {
            await Expect(page.Locator(".apex-chart-title", new() { HasTextRegex = new Regex($"^{title}$") })).ToHaveCountAsync(1);
        }

        // One mark per reading in the first chart; the table holds a header row and ten data rows,
        // and the pager counts all twelve.
        await Expect(page.Locator(".apex-chart").First.Locator(".apex-mark")).ToHaveCountAsync(12);
        await Expect(page.Locator("tr")).ToHaveCountAsync(11);
        await Expect(page.GetByText("12 items")).ToBeVisibleAsync();
        // Row 1 is the first data row, the newest reading, and column 2 holds its temperature, 31.
        await Expect(page.Locator("tr").Nth(1).Locator("td[col-index='2']")).ToHaveTextAsync("31");

        // With no reload, the count, the top row and the chart must all take the 35 live.
        await Uplink(dev, 35m, 60m);
        await Expect(page.GetByText("13 items")).ToBeVisibleAsync();
        await Expect(page.Locator("tr").Nth(1).Locator("td[col-index='2']")).ToHaveTextAsync("35");
        await Expect(page.Locator(".apex-chart").First.Locator(".apex-mark")).ToHaveCountAsync(13);

        await Button(page, "Kalibracija").ClickAsync();
        // The target 36.5 against the latest reading 35 should be stored as the offset 36.5 − 35 =
        // 1.5, which the API check below reads back.
        await page.Locator("fluent-dialog input").FillAsync("36.5");
        await page.Locator("fluent-dialog input").PressAsync("Tab");
        await Button(page, "OK").ClickAsync();
        await Expect(page.GetByText("Kalibracija uspešno sačuvana.")).ToBeVisibleAsync();

        using var http = await ApiAs(AdminEmail, AdminPassword);
        Assert.Equal(1.5m, (await http.GetFromJsonAsync<DeviceEditModel>($"devices/{dev}"))!.Calibration);
    }

    [Fact]
    public async Task Devices_panel_saves_the_device_and_each_button_works_on_its_own()
    {
        const string dev = "E2E0000000000008";
        await Uplink(dev, 20m, 50m);
        // A browser culture whose decimal separator is a comma: the calibration field still takes a dot.
        var page = await app.SignIn(locale: "sr-Latn-RS");
        await page.GotoAsync($"{UiUrl}/devices");
        await page.Locator("fluent-anchor", new() { HasText = dev }).ClickAsync();
        var panel = page.Locator("fluent-dialog");
        await Expect(panel).ToContainTextAsync("Podešavanje uređaja");
        // The panel's stealth buttons other than its close button, in the order used below: save
        // calibration, reset calibration, set reporting interval.
        var buttons = panel.Locator("fluent-button[appearance=stealth]:not(#dialog_close)");

        // Field 1 is the device name; emptying it must stop Sačuvaj with the required-name
        // message.
        await Field(page, 1).FillAsync("");
        await Button(page, "Sačuvaj").ClickAsync();
        await Expect(page.GetByText("Unesite naziv uređaja.")).ToBeVisibleAsync();

        // The latest reading is 20, so the target 21.5 is saved as the offset 1.5 that the field
        // then shows.
        await Field(page, 2).FillAsync("21.5");
        await Field(page, 2).PressAsync("Tab");
        await buttons.Nth(0).ClickAsync();
        await Expect(page.GetByText("Kalibracija uspešno sačuvana.")).ToBeVisibleAsync();
        await Expect(Field(page, 2)).ToHaveValueAsync("1.5");
        // Resetting brings the offset back to 0, which the final assert expects to still hold
        // after the later save.
        await buttons.Nth(1).ClickAsync();
        await Expect(page.GetByText("Kalibracija uspešno resetovana.")).ToBeVisibleAsync();
        await Expect(Field(page, 2)).ToHaveValueAsync("0");

        var numbers = panel.Locator("fluent-number-field input");
        // The first number field is the reporting interval; its button sends a downlink, which the
        // backend writes to its log.
        await numbers.Nth(0).FillAsync("15");
        await numbers.Nth(0).PressAsync("Tab");
        await buttons.Nth(2).ClickAsync();
        await Expect(page.GetByText("Interval izveštavanja uspešno postavljen.")).ToBeVisibleAsync();
        Assert.True(await app.Logged($"Downlink to {dev}: reporting interval 15 min"));

        await Field(page, 1).FillAsync("Hladnjak osam");
        // The assert below expects this model to be saved as ModelId 2; the third number field is
        // the maximum temperature.
        await Choose(page, panel.Locator("fluent-select"), "Spoljašnji senzor T/H");
        await numbers.Nth(2).FillAsync("25");
        await numbers.Nth(2).PressAsync("Tab");
        await Button(page, "Sačuvaj").ClickAsync();
        await Expect(page.GetByText("Podaci uspešno sačuvani.")).ToBeVisibleAsync();
        // Saving closes the panel, and the list row takes the new name.
        await Expect(panel).ToHaveCountAsync(0);
        await Expect(page.Locator("tr", new() { HasText = dev })).ToContainTextAsync("Hladnjak osam");

        using var http = await ApiAs(AdminEmail, AdminPassword);
        var saved = (await http.GetFromJsonAsync<DeviceEditModel>($"devices/{dev}"))!;
        Assert.Equal((2, 25m, 15, 0m), (saved.ModelId, saved.MaxTemperature, saved.ReportingInterval, saved.Calibration));
    }

    [Fact]
    public async Task Users_panel_saves_names_and_roles()
    {
        await app.CreateUser("uloga@test.rs", "lozinka1");
        var page = await app.SignIn();
        await page.GotoAsync($"{UiUrl}/users");
        var row = page.Locator("tr", new() { HasText = "uloga@test.rs" });
        // The row's button opens that user's editor; the row locator is looked up again on each
        // Expect, so later it shows the saved values.
        await row.Locator("fluent-button").ClickAsync();

        await Field(page, 0).FillAsync("Jovana");
        await Field(page, 0).PressAsync("Tab");
        // A user made by CreateUser has no roles, so this click adds ResponsibleUser.
        await page.Locator("fluent-checkbox", new() { HasText = "ResponsibleUser" }).ClickAsync();
        await Button(page, "Sačuvaj").ClickAsync();

        await Expect(page.GetByText("Podaci su uspešno sačuvani")).ToBeVisibleAsync();
        await Expect(row).ToContainTextAsync("Jovana");
        await Expect(row).ToContainTextAsync("ResponsibleUser");
    }

    [Fact]
    public async Task Alerts_are_validated_added_edited_and_tested()
    {
        const string dev = "E2E0000000000010";
        await Uplink(dev, 20m, 50m);
        var page = await app.SignIn();
        await page.GotoAsync($"{UiUrl}/alerts");
        // The first accent button opens a new, empty alert.
        await page.Locator("fluent-button[appearance=accent]").First.ClickAsync();
        var panel = page.Locator("fluent-dialog");

        await Button(page, "Sačuvaj").ClickAsync();
        await Expect(page.GetByText("Izaberite bar jedan senzor.")).ToBeVisibleAsync();
        await Expect(page.GetByText("Izaberite kanal obaveštavanja.")).ToBeVisibleAsync();
        // Test is disabled on the unsaved alert.
        await Expect(Button(page, "Test")).ToHaveAttributeAsync("disabled", "");

        await panel.Locator("fluent-checkbox", new() { HasText = dev }).ClickAsync();
        await Choose(page, panel.Locator("fluent-select"), "Email");
        await panel.Locator("fluent-text-area textarea").FillAsync("dezurni@test.rs");
        await panel.Locator("fluent-switch").ClickAsync();
        await Button(page, "Sačuvaj").ClickAsync();
        await Expect(panel).ToHaveCountAsync(0);
        // The saved alert is found by its recipient, which no other test uses.
        var row = page.Locator("tr", new() { HasText = "dezurni@test.rs" });
        await Expect(row).ToContainTextAsync("Email");
        await Expect(row).ToContainTextAsync(dev);

        // Reopening the saved alert enables Test, which the backend answers by logging a
        // notification to the recipient.
        await row.Locator("fluent-button").ClickAsync();
        await Button(page, "Test").ClickAsync();
        await Expect(page.GetByText("Test uspešno poslat.")).ToBeVisibleAsync();
        Assert.True(await app.Logged("Notification through Email to dezurni@test.rs"));

        await panel.Locator("fluent-text-area textarea").FillAsync("smena@test.rs");
        await Button(page, "Sačuvaj").ClickAsync();
        await Expect(panel).ToHaveCountAsync(0);
        // Exactly one row holds the new address, so editing changed the alert rather than adding
        // another.
        await Expect(page.Locator("tr", new() { HasText = "smena@test.rs" })).ToHaveCountAsync(1);
    }

    [Fact]
    public async Task Hourly_report_shows_the_chosen_day_and_sensor_and_prints_it()
    {
        const string dev = "E2E0000000000011";
        // Local midnight today: minus 15 hours is 09:00 yesterday, so the first two readings share
        // one hour (min 20, mean 21, max 22) and the third falls at 00:05 today.
        var today = new DateTimeOffset(DateTime.Today);
        await Uplink(dev, 20m, 50m, timestamp: today.AddHours(-15));
        await Uplink(dev, 22m, 50m, timestamp: today.AddHours(-15).AddMinutes(30));
        await Uplink(dev, 15m, 50m, timestamp: today.AddMinutes(5));
        const string slow = "E2E0000000000014";
        // A second device with one reading of 33 in that same hour yesterday, used for the
        // late-answer check below.
        await Uplink(slow, 33m, 50m, timestamp: today.AddHours(-15));

        var page = await app.SignIn();
        await page.GotoAsync($"{UiUrl}/reports/hourly-report");
        await Choose(page, page.Locator("fluent-select"), dev);
        // The report opens on today, whose only hour, 00, has the mean 15.00.
        await Expect(page.Locator("tr", new() { HasText = "15.00" }).Locator("td[col-index='1']")).ToHaveTextAsync("00");

        var yesterday = DateTime.Today.AddDays(-1);
        var date = page.Locator("fluent-text-field.fluent-datepicker input");
        // The date picker takes the invariant M/d/yyyy form, confirmed with Enter.
        await date.FillAsync(yesterday.ToString("M/d/yyyy", CultureInfo.InvariantCulture));
        await date.PressAsync("Enter");
        var row = page.Locator("tr", new() { HasText = "21.00" });
        await Expect(row).ToContainTextAsync("09");
        await Expect(row).ToContainTextAsync("20.00");
        await Expect(row).ToContainTextAsync("22.00");

        var pdf = await Download(page, Button(page, "Štampaj"));
        Assert.Contains("09h", pdf);
        Assert.Contains("21.00", pdf);

        // The report of a sensor chosen and left at once arrives after that of the sensor chosen next.
        var release = new TaskCompletionSource();
        // Requests for the slow device's report are held until release is set, so its answer comes
        // after that of the next choice.
        await page.RouteAsync(url => url.Contains($"DevEUI={slow}"), async route =>
        {
            await release.Task;
            await route.ContinueAsync();
        });
        await Choose(page, page.Locator("fluent-select"), slow);
        await Choose(page, page.Locator("fluent-select"), dev);
        await Expect(row).ToContainTextAsync("22.00");
        // Releases the held request and waits until its response arrives, then gives the page a
        // second to apply it.
        await page.RunAndWaitForResponseAsync(() => { release.SetResult(); return Task.CompletedTask; },
            response => response.Url.Contains($"DevEUI={slow}"));
        await page.WaitForTimeoutAsync(1000);
        // The late answer must be dropped: the row still shows the first device's maximum 22.00,
        // and no row shows 33.00.
        await Expect(row).ToContainTextAsync("22.00");
        await Expect(page.Locator("tr", new() { HasText = "33.00" })).ToHaveCountAsync(0);
    }

    [Fact]
    public async Task Min_max_report_shows_the_days_of_the_chosen_month()
    {
        const string dev = "E2E0000000000012";
        // Two readings stamped now: one row for today with minimum and maximum of 10 and 14
        // degrees and 60 and 70 percent.
        await Uplink(dev, 10m, 60m);
        await Uplink(dev, 14m, 70m);
        var page = await app.SignIn();
        await page.GotoAsync($"{UiUrl}/reports/min-max");

        var row = page.Locator("tr", new() { HasText = dev });
        await Expect(row).ToContainTextAsync(DateTime.Today.ToString("dd.MM.yyyy"));
        foreach (var value in new[] { "10.00", "14.00", "60.00", "70.00" })
        {
            await Expect(row).ToContainTextAsync(value);
        }

        // Any month other than the current one: July, or January when it is July; none of this
        // test's readings fall there.
        await Choose(page, page.Locator("fluent-select"), DateTime.Today.Month == 7 ? "Januar" : "Juli");
        await Expect(page.GetByText("Ne postoje podaci za izabrani period.")).ToBeVisibleAsync();
    }

    [Fact]
    public async Task Overflow_report_shows_readings_outside_the_limits_and_downloads_them()
    {
        const string dev = "E2E0000000000013";
        // The first reading, 20, comes before any limit; once the maximum is 25, 30 is over by 30
        // − 25 = 5 and 21 is within, so one row is expected.
        await Uplink(dev, 20m, 50m);
        await SetLimits(dev, "E2E prekoracenja", maxTemperature: 25);
        await Uplink(dev, 30m, 50m);
        await Uplink(dev, 21m, 50m);

        var page = await app.SignIn();
        await page.GotoAsync($"{UiUrl}/reports/overflow");
        var rows = page.Locator("tr", new() { HasText = "E2E prekoracenja" });
        await Expect(rows).ToHaveCountAsync(1);
        // Column 4 holds the temperature and column 6 the amount past the limit.
        await Expect(rows.Locator("td[col-index='4']")).ToHaveTextAsync("30.00");
        await Expect(rows.Locator("td[col-index='6']")).ToHaveTextAsync("5.00");

        var pdf = await Download(page, Button(page, "Preuzmi"));
        Assert.Contains("E2E prekoracenja", pdf);
        Assert.Contains("30.00", pdf);

        // As in the min-max report, a month without this test's readings must show the empty
        // message.
        await Choose(page, page.Locator("fluent-select"), DateTime.Today.Month == 7 ? "Januar" : "Juli");
        await Expect(page.GetByText("Ne postoje podaci za izabrani period.")).ToBeVisibleAsync();
    }

    [Fact]
    public async Task Dashboard_shows_the_picture_card()
    {
        var page = await app.SignIn();
        await page.GotoAsync($"{UiUrl}/dashboard");
        await Expect(page.Locator("fluent-card img[src='images/layout.png']")).ToBeVisibleAsync();
    }

    [Fact]
    public async Task Menu_links_follow_the_roles()
    {
        var admin = await app.SignIn();
        await Expect(admin.Locator("a[href='/devices']")).ToHaveCountAsync(1);
        await Expect(admin.Locator("a[href='/users']")).ToHaveCountAsync(1);
        await Expect(admin.Locator("a[href='/alerts']")).ToHaveCountAsync(1);

        await app.CreateUser("bezuloge@test.rs", "lozinka1");
        // A user with no role, whose initials TU come from CreateUser's Test User, still gets
        // every report link but neither devices nor alerts.
        var user = await app.SignIn("bezuloge@test.rs", "lozinka1");
        await Expect(user.Locator(".fluent-profile-menu")).ToContainTextAsync("TU");
        foreach (var report in new[] { "hourly-report", "min-max", "overflow" })
        {
            await Expect(user.Locator($"a[href='/reports/{report}']")).ToHaveCountAsync(1);
        }

        await Expect(user.Locator("a[href='/devices']")).ToHaveCountAsync(0);
        await Expect(user.Locator("a[href='/alerts']")).ToHaveCountAsync(0);
    }
}
