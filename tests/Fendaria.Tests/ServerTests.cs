// Issue 3: the app's own HTTP classes against the server stand-in (stubs/Server): a booking made is
// read back in the month data and the menu, and a cancelled one is gone; refusals decode as the pages read them.
using com.albedex.fendaria;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.HTTP;
using StubServer;

namespace Fendaria.Tests;

public class ServerTests
{
    /// <summary>
    /// Run turns the event-driven request into an awaitable result: OnComplete gives true and
    /// OnError gives false. TrySetResult means a second event is ignored.
    /// RunContinuationsAsynchronously keeps the test's continuation off the thread that raises the
    /// event, and WaitAsync throws a TimeoutException after 20 seconds instead of hanging.
    /// </summary>
    static async Task<bool> Run<T>(HTTPBase<T> http)
    {
        var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        http.OnComplete += (s, e) => done.TrySetResult(true);
        http.OnError += (s, e) => done.TrySetResult(false);
        http.Execute();
        return await done.Task.WaitAsync(TimeSpan.FromSeconds(20));
    }

    // What the login does once a site is picked (HTTPGetConfigDayLunch.Prepare).
    static void LogIn(string siteUrl, string user, string password)
    {
        // These are static settings that every later request reads, so each test must call LogIn
        // before its requests. The base URL is lowercased, and the user key is derived from the
        // name and password together.
        APPWorkSpace.Login = App.DayLunch;
        ServiceURL.BaseURL = siteUrl.ToLower();
        ServiceURL.userId = Utils.GetKeyFromUserPassword(user, password);
    }

    [Fact]
    public async Task BookingIsReadBackInMonthAndMenuThenCancelled()
    {
        await using var server = await ServerHost.StartAsync();
        // CentralURL points the link-list request at the stub, so the site URLs come from the stub
        // too.
        ServiceURL.CentralURL = server.BaseAddress;
        var links = new HTTPGetLink();
        Assert.True(await Run(links));
        // Single throws unless exactly one site matches, so the test stops here if the link list
        // changes.
        LogIn(links.Result.Single(l => l.Descrizione == "Comune di Alfa").Url, "mario", "mario123");

        var today = DateTime.Today;
        var book = new HTTPSetBookingDayLunch
        {
            ServiceId = "2", Date = today.ToString("yyyyMMdd"), dishes = new() { "111", "211" },
            SupplyPointID = 1, IdMenu = 12, Note = "Senza glutine"
        };
        Assert.True(await Run(book));
        // Run returning true only means the call completed; booking.Code carries whether the
        // booking was accepted.
        Assert.True(book.booking.Code);

        var month = new HTTPGetMonthDataDayLunch { date = today };
        Assert.True(await Run(month));
        // The Guid returned by the booking ties the month data to this booking and not to other
        // seeded bookings.
        var booked = month.BookingOfDayDayLunch.DayBookeds.Single(d => d.Guid == book.booking.Guid);
        Assert.Equal(("2", "12", "1", "Senza glutine"), (booked.serviceId, booked.IdMenu, booked.IdSupplyPoint, booked.Note));

        var menu = new HTTPGetMenuDayLunch { id = "12", date = today, services = "2" };
        Assert.True(await Run(menu));
        // Sorting makes the check independent of the order in which the server lists the dishes.
        Assert.Equal(new[] { "111", "211" }, menu.DishesBooked.Select(d => d.piattoID).OrderBy(x => x));

        var cancel = new HTTPCancelBookingDayLunch { Guid = booked.Guid };
        Assert.True(await Run(cancel));
        Assert.Equal("1", cancel.CancelBooking.Code);
        // Running the same object again refreshes its data, so the check reads the state after the
        // cancel.
        Assert.True(await Run(month));
        Assert.DoesNotContain(month.BookingOfDayDayLunch.DayBookeds, d => d.Guid == booked.Guid);
    }

    [Fact]
    public async Task RefusedBookingsAndChangedPassword()
    {
        await using var server = await ServerHost.StartAsync();
        // This test skips the link list and builds the site URL directly from the stub's address.
        LogIn(server.BaseAddress + "sites/beta/", "luca", "luca123");
        string tomorrow = DateTime.Today.AddDays(1).ToString("yyyyMMdd");

        var full = new HTTPSetBookingDayLunch { ServiceId = "1", Date = tomorrow, dishes = new() { "401" }, SupplyPointID = 21, IdMenu = 31, TurnoID = 2 };
        Assert.True(await Run(full));
        // A refusal arrives as a completed response, which is why Run is true while Code is false.
        Assert.False(full.booking.Code);
        Assert.True(full.booking.SeatsNotAvailable);
        Assert.False(string.IsNullOrEmpty(full.booking.MessageShow));

        // An empty dish list is expected to be refused with an error description rather than a
        // seats message.
        var none = new HTTPSetBookingDayLunch { ServiceId = "1", Date = tomorrow, dishes = new(), SupplyPointID = 21, IdMenu = 31, TurnoID = 1 };
        Assert.True(await Run(none));
        Assert.False(none.booking.Code);
        Assert.False(string.IsNullOrEmpty(none.booking.MessageShowError?.Description));

        // The password change (sent with the user's code) makes the old key fail and the new one work.
        var change = new com.albedex.fendaria.HTTP.DayLunch.HTTPDLChangePassword
        { Email = "B001", oldPassword = "luca123", newPassword = "n+uova 1", confirmNewPassword = "n+uova 1" };
        Assert.True(await Run(change));
        Assert.Equal("1", change.Code);
        // ServiceURL.userId still holds the key built from the old password, so this request ends
        // in OnError and Run returns false.
        Assert.False(await Run(new HTTPGetMonthDataDayLunch { date = DateTime.Today }));
        LogIn(server.BaseAddress + "sites/beta/", "B001", "n+uova 1");
        Assert.True(await Run(new HTTPGetMonthDataDayLunch { date = DateTime.Today }));
    }
}
