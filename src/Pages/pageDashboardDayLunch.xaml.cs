/*
 * Shows a month calendar of meal bookings and, for the selected day, one booking button per
 * configured service. Each time the page appears, a config request runs first. Its completion
 * handler then requests the month's bookings, and that handler stores them in days, redraws the
 * calendar and rebuilds the service buttons. Tapping a day cell, changing month or tapping a
 * service button reads the shared state in pDateSelected and days. Service buttons open either the
 * booking detail page or the supply-point page, depending on whether the day already has a booking
 * for that service and whether the booking cut-off has passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Graphics;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Entities;
using System.Globalization;
using com.albedex.fendaria.HTTP;
using com.albedex.fendaria.ViewCells;
using com.albedex.fendaria.Logs.Entities;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Pages.PasswordOptionsDayLunch;
using com.albedex.fendaria.Calendar;

namespace com.albedex.fendaria.Pages;

public partial class pageDashboardDayLunch : ContentPage
{
    /// <summary>
    /// The day the booking buttons refer to. Tapping a cell replaces it with the cell's bound item,
    /// while month navigation only changes its Date. The Reserved flags and ReservedIDs on this
    /// item drive OnDynamicBtnClicked.
    /// </summary>
    CalendarDayItem pDateSelected;
    /// <summary>
    /// Static, so the caller sets it before pushing the page. OnDisappearing resets it to false, so
    /// each push needs to set it again.
    /// </summary>
    public static bool WithButtonBack { get; internal set; }

    /// <summary>
    /// A one-shot request for the initial selected day: the constructor copies it and sets it back
    /// to null.
    /// </summary>
    public static DateTime? DateToSelect { get; set; }

    private DateTime pFromDate;
    private DateTime pToDate;

    private DateTime pCurrentDate;
    private DateTime pFirstDateOfMonth;
    private DateTime pLastDateOfMonth;

    private DateTime pFirstDateOnCalendar;
    private DateTime pLastDateOnCalendar;

    private TapGestureRecognizer btnMonthPrev_tap = new TapGestureRecognizer();
    private TapGestureRecognizer btnMonthNext_tap = new TapGestureRecognizer();

    CalendarDayItemCollection pCalendarDaysFlat = new CalendarDayItemCollection();
    CalendarDayItemGroups pCalendarDays = new CalendarDayItemGroups();


    List<cellCalendar> lstCalendarCells = new List<cellCalendar>();

    /// <summary>
    /// Bookings from the last month response. Each Day is a "yyyyMMdd" string, and one day can have
    /// several entries, one per service.
    /// </summary>
    List<DayBooked> days = new List<DayBooked>();

    bool firsTime = true;
    bool isFirstTimeToShow = true;

    /// <summary>
    /// Events are wired before the cells are collected. The calendar is first drawn around today
    /// with an empty days list, so no day is coloured until OnAppearing's request chain completes.
    /// </summary>
    public pageDashboardDayLunch()
    {
        InitializeComponent();

        AttachEvents();

        this.pDateSelected = new CalendarDayItem();
        this.pDateSelected.Date = DateTime.Today;

        if (DateToSelect != null)
        {
            this.pDateSelected.Date = (DateTime)DateToSelect;
            DateToSelect = null;
        }

        lblClient.Text = APPWorkSpace.UserConfig.FullName;

        if (APPWorkSpace.UserConfig.Balance.Active)
        {
            lblBalance.IsVisible = true;
            // ToString("0.00") uses the current culture, so the decimal separator follows the
            // device settings; for example, 12.5 shows as "12,50" under an Italian culture.
            lblBalance.Text = "Saldo: € " + APPWorkSpace.UserConfig.Balance.Balance.ToString("0.00");
        }
        else
        {
            lblBalance.IsVisible = false;
        }


        InitCalendarUI();
        SetCalendar(DateTime.Today);
        IconImageSource = "yourHamburgerIcon.png";

        if (WithButtonBack)
        {
            btnBack.IsVisible = true;
            btnMenu.IsVisible = false;
        }
    }

    /// <summary>
    /// Only rewrites the text; the label's visibility stays as the constructor set it.
    /// </summary>
    private void RefreshBalance()
    {
        if (APPWorkSpace.UserConfig.Balance.Active)
        {
            lblBalance.Text = "Saldo: € " + APPWorkSpace.UserConfig.Balance.Balance.ToString("0.00");
        }
    }



    /// <summary>
    /// Collects the cells in container order. GenerateCalendar binds calendar days to cells by this
    /// index, so the container must hold at least as many cells as the calendar has days.
    /// </summary>
    private void InitCalendarUI()
    {
        foreach (Microsoft.Maui.Controls.View child in this.calendarContainer.Children)
        {
            if (child is cellCalendar)
            {
                cellCalendar currentCalendarDay = (cellCalendar)child;

                currentCalendarDay.Tapped += cell_Tapped;
                // Starts every cell in the unfocused state, so no day appears selected before a
                // tap.
                currentCalendarDay.LostFocus();

                cellCalendar.ParentView = this;

                this.lstCalendarCells.Add(currentCalendarDay);
            }
        }
    }

    /// <summary>
    /// Marks a day as reserved and colours it from the first booking in days whose date matches.
    /// Both sides use the same "dd/MM/yyyy" format, so the string comparison only checks the
    /// calendar date. Later bookings on the same day do not change the colour.
    /// </summary>
    private void MergeCalendarInformations(CalendarDayItem p)
    {
        CalendarDayItem day = new CalendarDayItem();
        for (int i = 0; i < days.Count; i++)
        {
            day.Date = DateTime.ParseExact(days[i].Day, "yyyyMMdd", CultureInfo.InvariantCulture);

            if (p.Date.ToString("dd/MM/yyyy") == day.Date.ToString("dd/MM/yyyy"))
            {
                p.Color = GetColor(days[i]);

                p.Reserved = true;

                break;
            }
        }
    }

    /// <summary>
    /// Checks in priority order: a direct-consumption booking is orange whatever its consumed flag;
    /// otherwise an unconsumed booking is light green and a consumed one is blue.
    /// </summary>
    private Microsoft.Maui.Graphics.Color GetColor(DayBooked day)
    {
        if (day.ConsumoDiretto)
        {
            return Microsoft.Maui.Graphics.Color.FromArgb("FF9800");
        }
        if (!day.Consumato)
        {
            return Microsoft.Maui.Graphics.Colors.LightGreen;
        }
        if (day.Consumato)
        {
            return Microsoft.Maui.Graphics.Colors.Blue;
        }

        return Microsoft.Maui.Graphics.Colors.Transparent;
    }

    /// <summary>
    /// Builds the same month request as StartHttpGetMonthData, keyed on the selected date, and
    /// routes the result to the same completion handler.
    /// </summary>
    private void StartGetMonthData()
    {
        HTTPGetMonthDataDayLunch pHTTPGetMonthDataDayLunch = new HTTPGetMonthDataDayLunch();

        pHTTPGetMonthDataDayLunch.OnComplete += HttpGetMonthDataDayLunch_OnComplete;
        pHTTPGetMonthDataDayLunch.date = pDateSelected.Date;
        pHTTPGetMonthDataDayLunch.Execute();
    }

    /// <summary>
    /// Resets every Button in GridBooking to the unbooked colour; non-button children are skipped.
    /// </summary>
    private void setStateNormalButtons()
    {
        List<IView> buttons = this.GridBooking.Children.ToList();

        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i] is Button)
            {
                ((Button)buttons[i]).BackgroundColor = Microsoft.Maui.Graphics.Colors.CadetBlue;
            }
        }
    }

    /// <summary>
    /// Hides the booking area when the selected day is a Saturday and Saturday booking is off, or a
    /// Sunday and Sunday booking is off. On weekdays it is always shown.
    /// </summary>
    private void setVisibilityBookedButtons()
    {
        if ((pDateSelected.Date.DayOfWeek == DayOfWeek.Saturday && APPWorkSpace.prenotaSabato == false &&
           pDateSelected.Date.DayOfWeek != DayOfWeek.Sunday) ||
           (pDateSelected.Date.DayOfWeek == DayOfWeek.Sunday && APPWorkSpace.prenotaDomenica == false &&
           pDateSelected.Date.DayOfWeek != DayOfWeek.Saturday))
        {
            lblPrenota.IsVisible = false;
            GridBooking.IsVisible = false;
        }
        else
        {
            lblPrenota.IsVisible = true;
            GridBooking.IsVisible = true;
        }
    }

    /// <summary>
    /// For each booking, colours the service button whose StyleId equals the booking's serviceId:
    /// blue when consumed, light green otherwise. It also raises the lunch or dinner flag on the
    /// selected day when the serviceId matches the lunch or dinner ID.
    /// </summary>
    private void setStateBookedButtons(List<DayBooked> list)
    {
        List<IView> buttons = this.GridBooking.Children.ToList();

        for (int i = 0; i < list.Count; i++)
        {
            for (int y = 0; y < buttons.Count; y++)
            {
                if (buttons[y] is Button)
                {
                    var currentButton = (Button)buttons[y];

                    if (currentButton.StyleId == list[i].serviceId)
                    {
                        if (list[i].Consumato)
                        {
                            currentButton.BackgroundColor = Microsoft.Maui.Graphics.Colors.Blue;
                        }
                        else
                        {
                            currentButton.BackgroundColor = Microsoft.Maui.Graphics.Colors.LightGreen;
                        }
                    }
                }
            }

            if (list[i].serviceId == APPWorkSpace.serviceIdLuch)
                pDateSelected.ReservedLunch = true;
            else if (list[i].serviceId == APPWorkSpace.serviceIdDinner)
                pDateSelected.ReservedDinner = true;
        }
    }

    /// <summary>
    /// Keeps a single focused cell by unfocusing all the others. It then redraws the calendar
    /// around the tapped date and recomputes the booking state of that day from the already loaded
    /// days list.
    /// </summary>
    private void cell_Tapped(object sender, EventArgs e)
    {
        cellCalendar control = (cellCalendar)sender;
        control.Focus();

        for (int i = 0; i < this.lstCalendarCells.Count; i++)
        {
            if (lstCalendarCells[i] != control)
            {
                this.lstCalendarCells[i].LostFocus();
            }
        }

        CalendarDayItem p = (CalendarDayItem)control.BindingContext;
        pDateSelected = p;

        //Honestlytics
        HonestlyticsManager.RegisterEvent
        (
            nameof(pageDashboardDayLunch),
            $"calendar_cellTapped_{p.Date.ToString("dd_MM")}",
            UserEventType.user_action
        );

        // Out-of-month cells belong to the neighbouring month, whose bookings are not in days yet,
        // so a new month request is started. When its OnComplete fires, the handler redraws the
        // calendar and buttons again.
        if (p.Date < pFirstDateOfMonth || p.Date > pLastDateOfMonth)
            StartHttpGetMonthData();
        // SetCalendar creates new CalendarDayItem objects, but pDateSelected keeps referencing the
        // tapped item p. The flags set below therefore live on that item.
        SetCalendar(p.Date);
        setStateNormalButtons();
        setVisibilityBookedButtons();

        pDateSelected.ReservedIDs = new List<string>();

        // Unreserved days only need the reset buttons and an empty ReservedIDs list.
        if (!p.Reserved)
            return;

        List<DayBooked> currentDays = new List<DayBooked>();
        for (int i = 0; i < days.Count; i++)
        {
            // With the invariant culture, "/" stays a literal slash, so removing it turns, for
            // example, 5 March 2024 into "20240305", which matches the Day format.
            if (days[i].Day == pDateSelected.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture).Replace("/", ""))
            {
                currentDays.Add(days[i]);

                pDateSelected.ReservedIDs.Add(days[i].serviceId);
            }
        }

        for (int x = 0; x < currentDays.Count; x++)
        {

            if (currentDays[x].serviceId == APPWorkSpace.serviceIdLuch)
            {
                pDateSelected.Reserved = true;
                pDateSelected.ReservedLunch = true;
            }
            else if (currentDays[x].serviceId == APPWorkSpace.serviceIdDinner)
            {
                pDateSelected.Reserved = true;
                pDateSelected.ReservedDinner = true;
            }
        }

        setStateBookedButtons(currentDays);
    }

    /// <summary>
    /// Rebuilds the page state from a month response: it stores the bookings, redraws the calendar
    /// so MergeCalendarInformations can colour days, and resets the selected day's flags. It then
    /// collects that day's bookings and recreates the service buttons from UserConfig.Services.
    /// </summary>
    private void HttpGetMonthDataDayLunch_OnComplete(object sender, EventArgs e)
    {
        HTTPGetMonthDataDayLunch pHTTP = (HTTPGetMonthDataDayLunch)sender;

        days = pHTTP.BookingOfDayDayLunch.DayBookeds;

        //evene selezione calendario
        this.SetCalendar(this.pDateSelected.Date);

        btnDinner.BackgroundColor = Microsoft.Maui.Graphics.Colors.CadetBlue;
        btnLunch.BackgroundColor = Microsoft.Maui.Graphics.Colors.CadetBlue;

        pDateSelected.Reserved = false;
        pDateSelected.ReservedLunch = false;
        pDateSelected.ReservedDinner = false;

        pDateSelected.ReservedIDs = new List<string>();

        List<DayBooked> currentDays = new List<DayBooked>();
        for (int i = 0; i < days.Count; i++)
        {
            if (days[i].Day == pDateSelected.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture).Replace("/", ""))
            {
                currentDays.Add(days[i]);

                pDateSelected.ReservedIDs.Add(days[i].serviceId);
            }
        }

        // Drops the previous buttons and their Clicked subscriptions before new ones are created
        // for the current service list.
        GridBooking.Children.Clear();

        if ((pDateSelected.Date.DayOfWeek == DayOfWeek.Saturday && APPWorkSpace.prenotaSabato == false &&
            pDateSelected.Date.DayOfWeek != DayOfWeek.Sunday) ||
            (pDateSelected.Date.DayOfWeek == DayOfWeek.Sunday && APPWorkSpace.prenotaDomenica == false &&
            pDateSelected.Date.DayOfWeek != DayOfWeek.Saturday))
        {
            lblPrenota.IsVisible = false;
            GridBooking.IsVisible = false;
        }
        else
        {
            lblPrenota.IsVisible = true;
            GridBooking.IsVisible = true;
        }

        var column = 0;
        var row = 0;

        // Lays the buttons out two per row. Even indexes go to column 0 with a right margin, and
        // odd indexes go to column 1 with a left margin. For example, i = 0, 1 and 2 land at
        // (0,0), (1,0) and (0,1).
        for (var i = 0; i < APPWorkSpace.UserConfig.Services.Count; i++)
        {
            Thickness thickness = new Thickness(5, 0, 0, 0);
            if (i % 2 == 0)
            {
                thickness = new Thickness(0, 0, 5, 0);

            }

            Button newBooking = new Button
            {
                Text = APPWorkSpace.UserConfig.Services[i].Description,
            };

            newBooking.BackgroundColor = Microsoft.Maui.Graphics.Colors.CadetBlue;
            newBooking.CornerRadius = 10;
            newBooking.Margin = thickness;
            newBooking.TextColor = Microsoft.Maui.Graphics.Colors.White;
            // OnDynamicBtnClicked identifies the service through this StyleId.
            newBooking.StyleId = APPWorkSpace.UserConfig.Services[i].ID.ToString();

            // Only the first booking for this service on the selected day decides the colour.
            var selectedService = currentDays.Where(c => c.serviceId == APPWorkSpace.UserConfig.Services[i].ID.ToString()).FirstOrDefault();
            if (selectedService != null)
            {
                if (selectedService.Consumato)
                {
                    newBooking.BackgroundColor = Microsoft.Maui.Graphics.Colors.Blue;
                }
                else
                {
                    newBooking.BackgroundColor = Microsoft.Maui.Graphics.Colors.LightGreen;
                }
            }


            newBooking.Clicked += OnDynamicBtnClicked;
            GridBooking.RowSpacing = 10;

            // A single service is added without a cell position, so it takes the grid's default
            // cell rather than the two-column layout.
            if (APPWorkSpace.UserConfig.Services.Count > 1)
                GridBooking.Add(newBooking, column, row);
            else
                GridBooking.Children.Add(newBooking);

            if (column < 1)
            {
                column++;
            }
            else
            {
                row++;
                column = 0;
            }
        }

        for (int x = 0; x < currentDays.Count; x++)
        {

            if (currentDays[x].serviceId == APPWorkSpace.serviceIdLuch)
            {
                pDateSelected.Reserved = true;
                pDateSelected.ReservedLunch = true;
            }
            else if (currentDays[x].serviceId == APPWorkSpace.serviceIdDinner)
            {
                pDateSelected.Reserved = true;
                pDateSelected.ReservedDinner = true;
            }
        }

        List<string> Services = new List<string>();
        for (int x = 0; x < APPWorkSpace.UserConfig.Services.Count; x++)
        {
            Services.Add(APPWorkSpace.UserConfig.Services[x].ID.ToString());
        }



    }

    /// <summary>
    /// Derives the month bounds from rifDate, then widens them to a Monday-to-Sunday range of at
    /// least 42 days. For example, a span of 35 days (computed as the difference + 1) grows by one
    /// week to 42. The cells are then rebuilt for that range.
    /// </summary>
    private void SetCalendar(DateTime rifDate)
    {
        pCurrentDate = rifDate;
        pFirstDateOfMonth = new DateTime(rifDate.Year, rifDate.Month, 1);
        pLastDateOfMonth = DateUtilities.LastDateInMonth(rifDate);

        pFirstDateOnCalendar = DateUtilities.BackTo(DayOfWeek.Monday, pFirstDateOfMonth);
        pLastDateOnCalendar = DateUtilities.ForwardTo(DayOfWeek.Sunday, pLastDateOfMonth);

        // Grows by whole weeks so the last day keeps its weekday, giving a steady grid of at least
        // six weeks.
        while ((pLastDateOnCalendar.Subtract(pFirstDateOnCalendar).TotalDays + 1) < 42)
        {
            pLastDateOnCalendar = pLastDateOnCalendar.AddDays(7);
        }

        lblCurrentMonth.Text = MonthSTR(pFirstDateOfMonth.Month) + " " + pFirstDateOfMonth.Year.ToString();

        GenerateCalendar(pFirstDateOnCalendar, pLastDateOnCalendar, this.pCurrentDate);
    }

    /// <summary>
    /// Returns the Italian month name for 1 to 12; any other value comes back as its number in
    /// text.
    /// </summary>
    public string MonthSTR(int month)
    {
        switch (month)
        {
            case 1: return "Gennaio";
            case 2: return "Febbraio";
            case 3: return "Marzo";
            case 4: return "Aprile";
            case 5: return "Maggio";
            case 6: return "Giugno";
            case 7: return "Luglio";
            case 8: return "Agosto";
            case 9: return "Settembre";
            case 10: return "Ottobre";
            case 11: return "Novembre";
            case 12: return "Dicembre";
        }

        return month.ToString();
    }


    /// <summary>
    /// The month arrows are not buttons, so taps reach them through the stored gesture recognisers.
    /// </summary>
    private void AttachEvents()
    {
        this.btnPrevMonth.GestureRecognizers.Add(this.btnMonthPrev_tap);
        this.btnMonthPrev_tap.Tapped += btnPrevMonth_Clicked;

        this.btnNextMonth.GestureRecognizers.Add(this.btnMonthNext_tap);
        this.btnMonthNext_tap.Tapped += btnNextMonth_Clicked;

        this.btnLunch.Clicked += btnLunch_Clicked;
        this.btnDinner.Clicked += btnDinner_Clicked;
        this.btnMenu.Clicked += btnMenu_Clicked;
        this.btnRefresh.Clicked += btnRefresh_Clicked;
        this.btnBack.Clicked += btnBack_Clicked;
    }

    /// <summary>
    /// When NewsOnApp is set, a new home page is pushed onto the stack instead of popping back to
    /// the previous page.
    /// </summary>
    private void btnBack_Clicked(object sender, EventArgs e)
    {
        if (APPWorkSpace.NewsOnApp)
            this.Navigation.PushAsync(new PageHomeDayLunch());
        else
            this.Navigation.PopAsync();
    }

    private void btnBooking_Clicked(object sender, EventArgs e)
    {
        this.Navigation.PushAsync(new pageServicesDayLunch());
    }

    private void btnRefresh_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent
        (
         nameof(pageDashboardDayLunch),
         "btnRefresh_Clicked",
         UserEventType.user_action
        );

        // Calls OnAppearing directly to rerun the config and month request chain without leaving
        // the page.
        this.OnAppearing();
    }

    private DateTime getDate()
    {
        return this.pDateSelected.Date;
    }

    /// <summary>
    /// Scans all bookings and returns the last one that matches both the service ID and the
    /// selected date, or null when none matches.
    /// </summary>
    private DayBooked getDayBooked(string serviceId)
    {
        DayBooked day = null;

        for (int i = 0; i < this.days.Count; i++)
        {
            if (days[i].serviceId == serviceId)
            {
                if (days[i].Day == pDateSelected.Date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture).Replace("/", ""))
                {
                    day = days[i];
                }
            }
        }

        return day;
    }

    private void btnDinner_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent
        (
         nameof(pageDashboardDayLunch),
         "btnDinner_Clicked",
         UserEventType.user_action
        );
    }

    private void btnLunch_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent
        (
         nameof(pageDashboardDayLunch),
         "btnLunch_Clicked",
         UserEventType.user_action
        );
    }

    /// <summary>
    /// Returns false and shows an alert when the service has a MaxHour cut-off and either the date
    /// is in the past or the date is today and the cut-off time has passed. For example, MaxHour
    /// "10:30:00" at 11:00 today blocks the booking. A service with no MaxHour, or an ID not in the
    /// list, is always allowed.
    /// </summary>
    private bool BookedControl(DateTime DateSelected, string serviceID)
    {
        string maxHour = "";

        for (int i = 0; i < APPWorkSpace.UserConfig.Services.Count; i++)
        {
            if (APPWorkSpace.UserConfig.Services[i].ID.ToString() == serviceID)
            {
                maxHour = APPWorkSpace.UserConfig.Services[i].MaxHour;
                break;
            }
        }

        if (!String.IsNullOrEmpty(maxHour))
        {
            // ParseExact with only a time yields that time on today's date, so it compares
            // directly with DateTime.Now. A MaxHour not in "HH:mm:ss" form throws FormatException.
            // The equality with Today holds only when DateSelected has a midnight time part.
            if (DateSelected < DateTime.Today || ((DateTime.ParseExact(maxHour, "HH:mm:ss", CultureInfo.InvariantCulture) < DateTime.Now) && DateSelected == DateTime.Today))
            {
                this.DisplayAlert("AVVISO", "Impossibile prenotare fuori dai tempi predisposti", "Continua");
                return false;
            }
        }
        return true;
    }

    private void btnNextMonth_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent
        (
         nameof(pageDashboardDayLunch),
         "btnNextMonth_Clicked",
         UserEventType.user_action
        );

        // The day after the last date of the month is the first of the next month, for example 31
        // March + 1 → 1 April. SetCalendar has already updated the month bounds before the next
        // line reads them.
        this.SetCalendar(this.pLastDateOfMonth.AddDays(1));

        // After SetCalendar, pLastDateOfMonth belongs to the new month, so this picks its first
        // day.
        pDateSelected.Date = new DateTime(this.pLastDateOfMonth.Year, this.pLastDateOfMonth.Month, 1);

        // The calendar was drawn with the previous month's bookings. The fetch below redraws it
        // once its OnComplete fires.
        ClearBooked(pDateSelected);

        //richiedere dati al server (data in input)
        this.StartHttpGetMonthData();
    }

    private void btnPrevMonth_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent
        (
         nameof(pageDashboardDayLunch),
         "btnPrevMonth_Clicked",
         UserEventType.user_action
        );

        // The day before the first of the month is the last day of the previous month, for example
        // 1 March 2024 - 1 → 29 February. SetCalendar moves pFirstDateOfMonth to that month.
        this.SetCalendar(this.pFirstDateOfMonth.AddDays(-1));

        var daysInMonth = DateTime.DaysInMonth(this.pFirstDateOfMonth.Year, this.pFirstDateOfMonth.Month);

        // Selects the last day of the newly shown month; DaysInMonth accounts for leap years, as
        // in the 29 February example.
        pDateSelected.Date = new DateTime(this.pFirstDateOfMonth.Year, this.pFirstDateOfMonth.Month, daysInMonth);

        ClearBooked(pDateSelected);
        this.StartHttpGetMonthData();
    }

    /// <summary>
    /// The parameter shadows the field of the same name. It resets the flags and the colours of the
    /// fixed lunch and dinner buttons, not the dynamic ones in GridBooking.
    /// </summary>
    private void ClearBooked(CalendarDayItem pDateSelected)
    {
        pDateSelected.Reserved = false;
        pDateSelected.ReservedDinner = false;
        pDateSelected.ReservedLunch = false;

        btnLunch.BackgroundColor = Microsoft.Maui.Graphics.Colors.CadetBlue;
        btnDinner.BackgroundColor = Microsoft.Maui.Graphics.Colors.CadetBlue;
    }

    /// <summary>
    /// Requests bookings for the month of the selected date. The completion handler uses
    /// pDateSelected as it is when the result arrives.
    /// </summary>
    private void StartHttpGetMonthData()
    {
        HTTPGetMonthDataDayLunch pHTTPGetMonthDataDayLunch = new HTTPGetMonthDataDayLunch();

        pHTTPGetMonthDataDayLunch.OnComplete += HttpGetMonthDataDayLunch_OnComplete;
        pHTTPGetMonthDataDayLunch.date = pDateSelected.Date;
        pHTTPGetMonthDataDayLunch.Execute();
    }

    /// <summary>
    /// Sends the logged user's ID and base URL; the month request is only started after this
    /// request completes.
    /// </summary>
    private void StartHttpGetConfig()
    {
        HTTPGetConfigDayLunch pHttpGetConfigDayLunch = new HTTPGetConfigDayLunch
        {
            userID = APPWorkSpace.userLogged.userID,
            BaseUrl = APPWorkSpace.userLogged.baseURL
        };
        pHttpGetConfigDayLunch.OnComplete += HttpGetConfigDayLunch_OnComplete;
        pHttpGetConfigDayLunch.Execute();
    }

    /// <summary>
    /// Order matters: the balance and month data come after the config, and the password change
    /// page is pushed last, on top of this page.
    /// </summary>
    private void HttpGetConfigDayLunch_OnComplete(object sender, EventArgs e)
    {
        RefreshBalance();
        StartHttpGetMonthData();

        if (APPWorkSpace.ForceChangePassword)
        {
            ForceChangePassword();
        }
    }


    private void ForceChangePassword()
    {
        DLChangePasswordDataContext DataContext = new();
        DataContext.Email = APPWorkSpace.UserConfig.Code;
        DataContext.ForceChangePassword = true;

        Navigation.PushAsync(new DLChangePassword(DataContext), true);
    }

    /// <summary>
    /// C# matches the "3" and "4" cases before falling to default, even though default is written
    /// first. Any other ID opens the booking detail page when the day already has a booking for
    /// that service, or the supply-point page when BookedControl allows a new booking.
    /// </summary>
    private void OnDynamicBtnClicked(object sender, System.EventArgs e)
    {
        var btn = sender as Button;
        var myId = btn.StyleId;

        switch (myId)
        {
            default:
                // First() throws InvalidOperationException if no configured service has this ID.
                var service = APPWorkSpace.UserConfig.Services.Where(c => c.ID.ToString() == myId).First();
                HonestlyticsManager.RegisterEvent(nameof(pageDashboardDayLunch), $"btn_service" + myId, UserEventType.user_action);

                string reserved = null;
                if (this.pDateSelected.ReservedIDs != null)
                    reserved = this.pDateSelected.ReservedIDs.Where(c => c == service.ID.ToString()).FirstOrDefault();

                if (reserved != null)
                {
                    this.Navigation.PushAsync(new PageBookingDetailDayLunch(getDayBooked(service.ID.ToString()), service.Description.ToUpper()));
                }
                else
                {
                    if (BookedControl(this.pDateSelected.Date, service.ID.ToString()))
                    {
                        this.Navigation.PushAsync(new PageSupplyPointsDayLunch(service.ID.ToString(), this.getDate()));
                    }
                }
                return;
            case "3":
                HonestlyticsManager.RegisterEvent(nameof(pageDashboardDayLunch), $"btn_service3", UserEventType.user_action);

                // Uses the day's lunch flags, set when the month data or a cell tap was processed,
                // instead of ReservedIDs.
                if (pDateSelected.Reserved && pDateSelected.ReservedLunch)
                {
                    this.Navigation.PushAsync(new PageBookingDetailDayLunch(getDayBooked(APPWorkSpace.serviceIdLuch), "PRANZO"));
                    return;
                }

                if (BookedControl(this.pDateSelected.Date, APPWorkSpace.serviceIdLuch))
                {
                    this.Navigation.PushAsync(new PageSupplyPointsDayLunch(APPWorkSpace.serviceIdLuch, this.getDate()));
                    return;
                }
                break;
            case "4":
                HonestlyticsManager.RegisterEvent(nameof(pageDashboardDayLunch), $"btn_service4", UserEventType.user_action);

                if (pDateSelected.Reserved && pDateSelected.ReservedDinner)
                {
                    this.Navigation.PushAsync(new PageBookingDetailDayLunch(getDayBooked(APPWorkSpace.serviceIdDinner), "CENA"));
                    return;
                }

                if (BookedControl(this.pDateSelected.Date, APPWorkSpace.serviceIdDinner))
                {
                    this.Navigation.PushAsync(new PageSupplyPointsDayLunch(APPWorkSpace.serviceIdDinner, this.getDate()));
                    return;
                }

                break;
        }
    }

    /// <summary>
    /// Posted to the main thread so the request chain, and the UI updates its handlers make, start
    /// from the UI thread.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
        {
            this.StartHttpGetConfig();

        });
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // The back-button layout applies only to the visit that requested it.
        pageDashboardDayLunch.WithButtonBack = false;
    }

    /// <summary>
    /// Rebuilds both day collections for From through To and binds them to the cells by index.
    /// Dates already in the groups are skipped. The do-while still creates the From day even when
    /// From is after To.
    /// </summary>
    private void GenerateCalendar(DateTime From, DateTime To, DateTime dateTapped)
    {
        this.pCalendarDays.Clear();
        this.pCalendarDaysFlat.Clear();

        DateTime current = From;
        do
        {

            if (!pCalendarDays.ContainsDate(current))
            {
                CalendarDayItem item = new CalendarDayItem();

                item.Date = current;
                // Every item carries the reference date, so a cell can compare its own date with
                // it.
                item.pDate = dateTapped;
                item.IsEnabled = true;

                this.MergeCalendarInformations(item);

                // Compares only the month number; within the six-week range, that is enough to
                // tell the shown month from its neighbours.
                if (current.Month != this.pFirstDateOfMonth.Month)
                    item.OutOfMonthView = true;
                else
                    item.OutOfMonthView = false;

                this.pCalendarDays.AddItem(item);
                this.pCalendarDaysFlat.Add(item);
            }
            current = current.AddDays(1);
        } while (current <= To);

        pFromDate = From;
        pToDate = To;


        for (int i = 0; i < this.pCalendarDaysFlat.Count; i++)
        {
            // On weekend days with booking disabled, the tap handler is removed from the cell at
            // the same index, so tapping it no longer selects the day.
            if (this.pCalendarDaysFlat[i].Date.DayOfWeek == DayOfWeek.Saturday && APPWorkSpace.prenotaSabato == false &&
                this.pCalendarDaysFlat[i].Date.DayOfWeek != DayOfWeek.Sunday)
            {
                lstCalendarCells[i].Tapped -= cell_Tapped;
            }
            else if (this.pCalendarDaysFlat[i].Date.DayOfWeek == DayOfWeek.Sunday && APPWorkSpace.prenotaDomenica == false &&
                     this.pCalendarDaysFlat[i].Date.DayOfWeek != DayOfWeek.Saturday)
            {
                lstCalendarCells[i].Tapped -= cell_Tapped;
            }


            this.lstCalendarCells[i].BindingContext = this.pCalendarDaysFlat[i];
        }
    }

    private void btnMenu_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent
        (
         nameof(pageDashboardDayLunch),
         "btnMenu_Clicked",
         UserEventType.user_action
        );

        // Opens the app's side menu through the App-level flag.
        App.MenuIsPresented = true;
    }


    //Disable TAP BACK button
    protected override bool OnBackButtonPressed()
    {
        // Returning true marks the hardware back press as handled, so the page stays open.
        return true;
    }

}
