using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;
using com.albedex.fendaria;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using Newtonsoft.Json;
using Microsoft.Maui.Controls;
using com.albedex.fendaria.Utilis;
using com.albedex.fendaria.ViewModel;
using com.albedex.fendaria.TestUtilis;
using System.Diagnostics;
using Application = Microsoft.Maui.Controls.Application;
using Button = Microsoft.Maui.Controls.Button;
using Grid = Microsoft.Maui.Controls.Grid;
using Label = Microsoft.Maui.Controls.Label;
using ListView = Microsoft.Maui.Controls.ListView;
using Page = Microsoft.Maui.Controls.Page;
using Switch = Microsoft.Maui.Controls.Switch;
using TextAlignment = Microsoft.Maui.TextAlignment;
using System.Threading;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.Maui.Storage;

namespace com.albedex.fendaria.Pages;

public partial class PageSupplyPointOrders2 : ContentPage, IPageDateRangeFilter, IPageSupplyPointFilter, IPageStateFilter
{
    ObservableCollection<OrderInfo> items = new ObservableCollection<OrderInfo>();

    CancellationTokenSource cancellation;

    static readonly Color HeaderColor = Color.FromArgb("#30784C");
    static readonly Color ButtonColor = Color.FromArgb("#4F8C67");
    static readonly Color LightColor = Color.FromArgb("#F0F3F4");

    ImageButton btnBack;
    Button btnFilterDate;
    Button btnFilterSupplyPoints;
    Button btnState;
    Button btnAllOrder;
    Button btnCalculatedTotals;
    Grid gridAll;
    ListView lvOrders;
    Grid panelNoOrders;
    Label lblCounts;
    Label lblTotals;
    Grid gridCalculatedTotals;
    ListView lvOrdersCT;
    Grid panelNoOrdersCT;
    Label lblCountsCT;
    Label lblTotalsCT;

    public PageSupplyPointOrders2()
    {
        InitializeComponent();
    }

    void InitializeComponent()
    {
        Title = "Archivio ordini";
        BackgroundColor = HeaderColor;
        NavigationPage.SetHasNavigationBar(this, false);

        Grid root = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = new GridLength(50) },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star }
            }
        };

        StackLayout appTitle = new StackLayout
        {
            Margin = new Thickness(20, 10, 0, 0),
            VerticalOptions = LayoutOptions.Center
        };
        appTitle.Children.Add(new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            HorizontalOptions = LayoutOptions.Center,
            Text = "Easy Lunch Mobile",
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        });
        root.Add(appTitle, 0, 0);

        btnBack = new ImageButton
        {
            StyleId = "btnBack",
            Margin = new Thickness(20, 10, 0, 0),
            Padding = new Thickness(2),
            BackgroundColor = ButtonColor,
            CornerRadius = 5,
            HeightRequest = 40,
            HorizontalOptions = LayoutOptions.Start,
            Source = ImageSource.FromFile("back.png"),
            WidthRequest = 40
        };
        root.Add(btnBack, 0, 0);

        Grid header = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = new GridLength(60) }
            }
        };

        StackLayout pageTitle = new StackLayout
        {
            Margin = new Thickness(30, 30, 30, 20),
            BackgroundColor = HeaderColor,
            VerticalOptions = LayoutOptions.End
        };
        pageTitle.Children.Add(new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            Text = "Archivio ordini",
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.End
        });
        header.Add(pageTitle, 0, 0);

        Grid filters = new Grid
        {
            Margin = new Thickness(30, 0, 30, 20),
            BackgroundColor = Colors.Transparent,
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star }
            }
        };
        btnFilterDate = CreateFilterButton("btnFilterDate", "<Tutte le date>");
        filters.Add(btnFilterDate, 0, 0);
        btnFilterSupplyPoints = CreateFilterButton("btnFilterSupplyPoints", "<Tutti i Supply Points>");
        filters.Add(btnFilterSupplyPoints, 1, 0);
        btnState = CreateFilterButton("btnState", "Stato");
        filters.Add(btnState, 2, 0);
        header.Add(filters, 0, 1);

        root.Add(header, 0, 1);

        Grid body = new Grid
        {
            BackgroundColor = LightColor,
            RowDefinitions =
            {
                new RowDefinition { Height = new GridLength(50) },
                new RowDefinition { Height = GridLength.Star }
            }
        };

        Grid modeBar = new Grid
        {
            Margin = new Thickness(10, 0),
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star }
            }
        };
        btnAllOrder = new Button
        {
            StyleId = "btnAllOrder",
            BackgroundColor = Colors.DarkGreen,
            Text = "Tutti",
            TextColor = Colors.WhiteSmoke,
            VerticalOptions = LayoutOptions.Center
        };
        modeBar.Add(btnAllOrder, 0, 0);
        btnCalculatedTotals = new Button
        {
            StyleId = "btnCalculatedTotals",
            BackgroundColor = Colors.LightGray,
            Text = "Dettaglio buoni",
            TextColor = Colors.WhiteSmoke,
            VerticalOptions = LayoutOptions.Center
        };
        modeBar.Add(btnCalculatedTotals, 1, 0);
        body.Add(modeBar, 0, 0);

        gridAll = new Grid { StyleId = "gridAll" };
        gridAll.Add(CreateOrdersPanel("", out lvOrders, out panelNoOrders, out lblCounts, out lblTotals));
        body.Add(gridAll, 0, 1);

        gridCalculatedTotals = new Grid { StyleId = "gridCalculatedTotals", IsVisible = false };
        gridCalculatedTotals.Add(CreateOrdersPanel("CT", out lvOrdersCT, out panelNoOrdersCT, out lblCountsCT, out lblTotalsCT));
        body.Add(gridCalculatedTotals, 0, 1);

        root.Add(body, 0, 2);

        Content = root;
    }

    static Button CreateFilterButton(string styleId, string text)
    {
        return new Button
        {
            StyleId = styleId,
            BackgroundColor = ButtonColor,
            CornerRadius = 5,
            FontAttributes = FontAttributes.Bold,
            Text = text,
            TextColor = Colors.White
        };
    }

    static Label CreateTotalsLabel(string text, bool isValue)
    {
        Label label = new Label
        {
            Margin = new Thickness(0, 0),
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            HorizontalTextAlignment = TextAlignment.End,
            Text = text,
            TextColor = Colors.White
        };

        if (isValue)
        {
            label.FontAttributes = FontAttributes.Bold;
            label.MinimumWidthRequest = 150;
        }

        return label;
    }

    Grid CreateOrdersPanel(string suffix, out ListView list, out Grid panelEmpty, out Label counts, out Label totals)
    {
        Grid panel = new Grid
        {
            BackgroundColor = Colors.Transparent,
            RowDefinitions =
            {
                new RowDefinition(),
                new RowDefinition { Height = GridLength.Auto }
            }
        };

        list = new ListView(ListViewCachingStrategy.RecycleElement)
        {
            StyleId = "lvOrders" + suffix,
            Margin = new Thickness(0, 10, 0, 0),
            BackgroundColor = Colors.Transparent,
            HasUnevenRows = true,
            SeparatorColor = Colors.Transparent
        };
        list.ItemTapped += Handle_ItemTapped;
        panel.Add(list, 0, 0);

        panelEmpty = new Grid
        {
            StyleId = "panelNoOrders" + suffix,
            BackgroundColor = Colors.Transparent,
            IsVisible = false
        };
        StackLayout emptyMessage = new StackLayout
        {
            Margin = new Thickness(10, 0),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        emptyMessage.Children.Add(new Label
        {
            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
            HorizontalTextAlignment = TextAlignment.Center,
            Text = "Archivio ordini"
        });
        emptyMessage.Children.Add(new Label
        {
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            HorizontalTextAlignment = TextAlignment.Center,
            Text = "Non ci sono ordini"
        });
        panelEmpty.Add(emptyMessage);
        panel.Add(panelEmpty, 0, 0);

        Grid footer = new Grid { BackgroundColor = HeaderColor };
        StackLayout footerContent = new StackLayout
        {
            Margin = new Thickness(20),
            BackgroundColor = HeaderColor
        };
        footerContent.Children.Add(new BoxView
        {
            BackgroundColor = LightColor,
            HeightRequest = 1
        });

        Grid totalsGrid = new Grid
        {
            Margin = new Thickness(8),
            BackgroundColor = HeaderColor,
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                new ColumnDefinition { Width = GridLength.Star }
            },
            RowDefinitions =
            {
                new RowDefinition(),
                new RowDefinition()
            }
        };
        totalsGrid.Add(CreateTotalsLabel("Numero ordini : ", false), 0, 0);
        totalsGrid.Add(CreateTotalsLabel("Totale : ", false), 0, 1);

        counts = CreateTotalsLabel(null, true);
        counts.StyleId = "lblCounts" + suffix;
        totalsGrid.Add(counts, 1, 0);

        totals = CreateTotalsLabel(null, true);
        totals.StyleId = "lblTotals" + suffix;
        totalsGrid.Add(totals, 1, 1);

        footerContent.Children.Add(totalsGrid);
        footer.Add(footerContent);
        panel.Add(footer, 0, 1);

        return panel;
    }

    public enum ListViewMode
    {
        Standard,
        Calculated_totals
    }

    List<int> selectedSupplyPoints = null;

    public List<int> SelectedSupplyPoints
    {
        get
        {
            return selectedSupplyPoints;
        }
    }
    DateTime? fromDate = null;

    public DateTime? FromDate
    {
        get
        {
            return fromDate;
        }
    }

    DateTime? toDate = null;

    public DateTime? ToDate
    {
        get
        {
            return toDate;
        }
    }

    public List<OrderState> StateFilter { get; private set; }

    private ListViewMode mode = ListViewMode.Standard;

    List<CalculatedTotalsParameter> CalculatedCachedTables {
        get {
            List<CalculatedTotalsParameter> rv = new List<CalculatedTotalsParameter>();

            if (CachedData.CartMenu?.Categories != null)
                foreach (MenuCategory cat in CachedData.CartMenu?.Categories)
                {
                    if (cat.Items == null)
                        continue;

                    foreach (MenuProduct m in cat.Items)
                    {
                        if (m.Bonuses == null)
                            continue;

                        foreach (MenuBonus mb in m.Bonuses)
                        {
                            if (mb.Rules == null)
                                continue;

                            var l = (from r in mb.Rules where r.category_in != null select r.category_in).Distinct().ToList();

                            foreach (int i in l)
                            {
                                if (!rv.Exists(s => s.id_category == i))
                                    rv.Add(new CalculatedTotalsParameter()
                                    {
                                        id_category = i,
                                        name = CachedData.GetCategoryName(i)
                                    });
                            }
                        }
                    }
                }

            return rv;
        }
    }

    void RestoreFilter()
    {
        ViewModelData.ApplyDateRangeFilter(this);
        ViewModelData.ApplySupplyPointFilter(this);
        ViewModelData.ApplyStateFilter(this);
    }

    private async void Home_Loaded(object sender, EventArgs e)
    {
        if (Session.CurrentSession == null)
        {
            await DisplayAlert(ResourcesStrings.Get(StringID.Errore), ResourcesStrings.Get(StringID.Sessione_scaduta_Rieseguire_il_login), ResourcesStrings.Get(StringID.Ok));
            Navigation.InsertPageBefore(new PageLogin(), this);
            await Navigation.PopToRootAsync(false);
            return;
        }

        PanelTitle portal_name_panel = null;
        try
        {
            portal_name_panel = this.Content?.FindByName<PanelTitle>("portal_name_panel");
        }
        catch
        {
        }
        if (portal_name_panel != null)
            await portal_name_panel.SetUp(ResourcesStrings.Get(StringID.Archivio_ordini));

        List<int> sp = Session.CurrentSession.UserData.GetEnabledSupplyPointIDs();

        if (sp != null && sp.Count == 1 && Session.CurrentSession.UserData.supply_points != null 
            && Session.CurrentSession.UserData.supply_points.Count > 0
                && Session.CurrentSession.UserData.supply_points.Count == Session.CurrentSession.UserData.enabled_supply_points.Count)
        {
            btnFilterSupplyPoints.IsVisible = false;
        }

        RestoreFilter();
        RefreshButtonText();

        try
        {
            if (Session.CurrentSession.UserData == null)
            {
                await DisplayAlert(ResourcesStrings.Get(StringID.Errore), ResourcesStrings.Get(StringID.Sessione_scaduta_Rieseguire_il_login), ResourcesStrings.Get(StringID.Ok));
                Navigation.InsertPageBefore(new PageLogin(), this);
                await Navigation.PopToRootAsync();
                return;
            }

            RefreshCurrentView();
        }
        catch (Exception ex)
        {
            Log.UnhandledExceptionHandler(ex);
        }

    }

    public async Task<List<OrderInfo>> GetDataOrders(IProgress<float> progress, CancellationToken ct)
    {
        try
        {
            List<OrderInfo> rv = new List<OrderInfo>();
            if (Session.CurrentSession.UserData == null)
            {
                await DisplayAlert(ResourcesStrings.Get(StringID.Errore), ResourcesStrings.Get(StringID.Sessione_scaduta_Rieseguire_il_login), ResourcesStrings.Get(StringID.Ok));
                await Navigation.PopModalAsync(false);
                return rv;
            }

            int concurrency = 2, batchSize = 7000;

            progress.Report(0f);

            List<int> supply_point_ids = selectedSupplyPoints;
            if (supply_point_ids == null || supply_point_ids.Count == 0)
            {
                supply_point_ids = Session.CurrentSession.UserData.GetEnabledSupplyPointIDs();
            }
            if (supply_point_ids == null || supply_point_ids.Count == 0)
            {
                await DisplayAlert(ResourcesStrings.Get(StringID.Errore), ResourcesStrings.Get(StringID.Sessione_utente_null_Rieseguire_il_login), ResourcesStrings.Get(StringID.Ok));
                return rv;
            }

            int processed = 0, total = supply_point_ids.Count;

            ConcurrentScheduler<SupplyPoint> sched = new ConcurrentScheduler<SupplyPoint>(async r =>
            {

                string url = null;

                if (fromDate != null)
                {
                    url = Rocket.AppContext.CreateURL(
                           Session.CurrentSession.SelectedPortal.Host,
                           string.Format(Rocket.AppContext.customer_supply_point_credit_by_date_equal_greaterthen_and_date_equal_lessthen_REST_URL,
                           Session.CurrentSession.UserData.user_type,
                           Session.CurrentSession.UserData.id,
                           r.id,
                           fromDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           toDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo))
                           );
                }
                else
                {
                    url = Rocket.AppContext.CreateURL(
                       Session.CurrentSession.SelectedPortal.Host,
                       string.Format(Rocket.AppContext.customer_supply_point_credit_by_date_equal_lessthen_REST_URL,
                       Session.CurrentSession.UserData.user_type,
                       Session.CurrentSession.UserData.id,
                       r.id,
                       toDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo))
                       );
                }

                int rowsCount = 0;

                using (HttpClient client6 = await HttpSSLHelper.New())
                {
                    HttpRequestMessage request6 = new HttpRequestMessage(HttpMethod.Post, url)
                    {
                        Content = new StringContent(Rocket.AppContext.GetSessionContext(), Encoding.UTF8, "application/json")
                    };

                    HttpResponseMessage response6 = await client6.SendAsync(request6, ct);

                    if ((int?)response6.StatusCode == 401)
                    {
                        await DisplayAlert(ResourcesStrings.Get(StringID.Errore), ResourcesStrings.Get(StringID.Sessione_scaduta_Rieseguire_il_login), ResourcesStrings.Get(StringID.Ok));
                        Navigation.InsertPageBefore(new PageLogin(), this);
                        await Navigation.PopToRootAsync(false);
                        return r;
                    }
                    else
                    if (!response6.IsSuccessStatusCode)
                    {
                        Console.Error.WriteLine(response6.ReasonPhrase);
                        throw new Exception(response6.ReasonPhrase);
                    }


                    string data = await response6.Content.ReadAsStringAsync();

                    List<OrderInfo> l = null;

                    await Task.Run(() =>
                    {
                        l = new List<OrderInfo>(JsonConvert.DeserializeObject<List<OrderInfo>>(data, new JsonSerializerSettings()
                        {
                            Error = (se, ev) =>
                            {
                                ev.ErrorContext.Handled = true;
                            }
                        }));
                    });
                    ct.ThrowIfCancellationRequested();
                    rv.AddRange(l);
                    rowsCount = l.Count;
                }

                Interlocked.Add(ref processed, rowsCount);
                if (total > 0)
                {
                    progress.Report((float)((double)processed / (double)total));
                }

                return r;
            }, maxConcurrency: concurrency);

            foreach (SupplyPoint sp in supply_point_ids.Select(id => CachedData.GetSupplyPoint(id)))
            {
                await sched.ScheduleAsync(sp);
            }

            ct.ThrowIfCancellationRequested();

            return rv;
        }
        catch (OperationCanceledException ex)
        {
            throw ex;
        }
        catch (Exception ex)
        {
            Log.UnhandledExceptionHandler(ex);
            await DisplayAlert(ResourcesStrings.Get(StringID.Errore), Log.ExceptionToUserMessage(ex), ResourcesStrings.Get(StringID.Ok));
            return null;
        }
        finally
        {
        }
    }

    private async void RefreshCurrentView()
    {
        if (mode == ListViewMode.Standard)
        {
            await RefreshData();
        }
        else
        {
            await RefreshCalculatedTotalData();
        }
    }

    async Task RefreshData()
    {
        IsBusy = true;

        using (cancellation = new CancellationTokenSource())
        {
            try
            {
                await ProgressHUD.ExecuteProgressAsync(Throbber_Progress, async (progress, ct) => await GetDataOrders(progress, ct), cancellation.Token);

                lblCounts.Text = items.Count.ToString();
                var currentList = await lvOrders.GetRows<OrderInfo>();
                decimal totals = 0;

                if (currentList != null)
                {
                    foreach (var order in currentList)
                    {
                        if (order != null)
                            totals += order.payed_balance ?? 0;
                    }
                }

                lblTotals.Text = string.Format(new System.Globalization.CultureInfo("it"), "{0:c}", totals);

                if (lvOrders.GetItemsView<OrderInfo>().Count == 0)
                {
                    panelNoOrders.IsVisible = true;
                }
                else
                {
                    panelNoOrders.IsVisible = false;
                }

                cancellation = null;
            }
            catch (OperationCanceledException ex)
            {
                cancellation = null;
                Debug.WriteLine($"Task was cancelled by the user. [{ex.Message}]");
            }
            finally
            {
                cancellation = null;
                IsBusy = false;
            }
        }
    }

    async Task RefreshCalculatedTotalData()
    {
        IsBusy = true;

        using (cancellation = new CancellationTokenSource())
        {
            try
            {
                await ProgressHUD.ExecuteProgressAsync(Throbber_Progress, async (progress, ct) => await GetDataOrders(progress, ct), cancellation.Token);

                items = new ObservableCollection<OrderInfo>(items.Where(r => r.state != OrderState.Rejected).ToList());

                await CachedData.CalculateBonusesMenuCategoriesData(CalculatedCachedTables, MenuCalculationMode.Item);

                foreach (OrderInfo oi in items)
                {
                    if (oi.MenuCategories == null)
                        continue;

                    foreach (OrderedMenuCategory orderedMenuCategory in oi.MenuCategories)
                    {
                        if (orderedMenuCategory.items == null)
                            continue;

                        foreach (OrderMenuItem omi in orderedMenuCategory.items)
                        {
                            if ((omi.bonuses == null || omi.bonuses.Count == 0)
                                && CachedData.ExistsMenuCategoriesData(orderedMenuCategory.id, null, omi.id))
                                continue;

                            if (omi.bonuses != null)
                                foreach (OrderMenuItemBonus omb in omi.bonuses)
                                {
                                    if (omb.rules == null)
                                        continue;

                                    foreach (OrderedMenuCategoryRule omcr in omb.rules)
                                    {
                                        if (omcr.category_in == null)
                                            continue;

                                        if (CachedData.ExistsMenuCategoriesData(omcr.category_in.Value, null, null)
                                            && CachedData.GetMenuCategoryData(omcr.category_in.Value, null, null) == null)
                                        {
                                            omcr.category_in_data = new List<OrderMenuItem>() { omi };
                                        }
                                        else
                                        {
                                            omcr.category_in_data = (from itemData in omi.menu_item_data
                                                                     where itemData.id_category == omcr.category_in
                                                                     select itemData).ToList();
                                        }
                                    }
                                }
                        }
                    }
                }

                StringBuilder loadLog = new StringBuilder();

                foreach (OrderInfo oi in items)
                {
                    StringBuilder sb = new StringBuilder();

                    oi.totals.Clear();

                    if (oi.MenuCategories != null)
                        foreach (OrderedMenuCategory omc in oi.MenuCategories)
                        {
                            if (omc.items == null)
                            {
                                loadLog.AppendLine("" + omc.id + "," + " items NULL");
                                continue;
                            }

                            bool minimumOrderRuleSatisfied = true;

                            if (omc.min_order.HasValue && omc.min_order.Value > 0)
                            {
                                minimumOrderRuleSatisfied = false;
                                int totalOrderedCount = 0;
                                foreach (OrderMenuItem omi in omc.items)
                                {
                                    if (omi.quantity.HasValue)
                                        totalOrderedCount += omi.quantity.Value;
                                }

                                minimumOrderRuleSatisfied = totalOrderedCount >= omc.min_order.Value;
                            }

                            foreach (OrderMenuItem omi in omc.items)
                            {
                                loadLog.AppendLine("" + omc.id + "," + omi.quantity);

                                OrderFlagsHelper orderFlagsHelper = new OrderFlagsHelper(Session.CurrentSession.SelectedPortal.system == Portal_System.HOSPITAL ? omc.ms_min_order : 0);

                                decimal gross_price = 0, net_price = 0, base_price = 0, bonus_import = 0, product_qty = 0;
                                decimal? bonus_enabled_qty = 0, bonus_disabled_qty = 0;

                                if (!omi.free_delivered && omi.quantity != null)
                                {
                                    if (omi.override_price != null)
                                    {
                                        base_price = omi.override_price.Value;
                                    }
                                    else
                                    if (omi.price != null && omi.price > 0)
                                        base_price = omi.price.Value;
                                }

                                if (omi.bonuses != null)
                                    foreach (OrderMenuItemBonus bn in omi.bonuses)
                                    {
                                        if (bn.rules == null)
                                            continue;

                                        foreach (OrderedMenuCategoryRule rule in bn.rules)
                                        {
                                            if (rule.category_in_data == null)
                                                continue;

                                            if (rule.absolute_mode.GetValueOrDefault(false))
                                            {
                                                if (!minimumOrderRuleSatisfied)
                                                    bonus_disabled_qty++;
                                                else
                                                    bonus_enabled_qty++;
                                            }
                                            else
                                            if (minimumOrderRuleSatisfied)
                                            {
                                                foreach (OrderMenuItem omi2 in rule.category_in_data)
                                                {
                                                    if (omi2.quantity != null && omi2.quantity != 0)
                                                    {
                                                        bonus_enabled_qty += omi2.quantity * bn.qty;

                                                        if (omi2.free_delivered)
                                                        {
                                                            orderFlagsHelper.AddFlag(OrderFlagsHelper.IN_SUPPLY);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                foreach (OrderMenuItem omi2 in rule.category_in_data)
                                                {
                                                    if (omi2.quantity != null && omi2.quantity != 0)
                                                    {
                                                        bonus_disabled_qty += omi2.quantity * bn.qty;

                                                        if (omi2.free_delivered)
                                                        {
                                                            orderFlagsHelper.AddFlag(OrderFlagsHelper.IN_SUPPLY);
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        if (bonus_enabled_qty > 0)
                                        {
                                            if (bn.free_of_charge.GetValueOrDefault(false))
                                            {
                                                bonus_import = 0;
                                                net_price += 0;
                                                gross_price += bonus_enabled_qty.Value;
                                            }
                                            else
                                            if (bn.override_price != null)
                                            {
                                                bonus_import = bn.override_price.Value;
                                                net_price += bonus_import * bonus_enabled_qty.Value;
                                                gross_price += bn.override_price.Value * bonus_enabled_qty.Value;
                                            }
                                            else
                                            if (bn.price != null && bn.price > 0)
                                            {
                                                bonus_import = bn.price.Value;
                                                net_price += bonus_import * bonus_enabled_qty.Value;
                                                gross_price += bn.price.Value * bonus_enabled_qty.Value;
                                            }
                                        }

                                        if (bonus_disabled_qty > 0)
                                        {
                                            if (bn.free_of_charge.GetValueOrDefault(false))
                                            {
                                                bonus_import = 0;
                                                gross_price += bonus_disabled_qty.Value;
                                            }
                                            else
                                            if (bn.override_price != null)
                                            {
                                                bonus_import = bn.override_price.Value;
                                                gross_price += bn.override_price.Value * bonus_disabled_qty.Value;
                                            }
                                            else
                                            if (bn.price != null && bn.price > 0)
                                            {
                                                bonus_import = bn.price.Value;
                                                gross_price += bn.price.Value * bonus_disabled_qty.Value;
                                            }
                                        }
                                    }

                                net_price += base_price;
                                gross_price += base_price;

                                product_qty = omi.quantity.GetValueOrDefault(0);

                                sb.AppendLine("(" + omi.name + ") net_price=" + net_price + ", gross_price" + gross_price + ", base_price=" + base_price + ", bonus_import=" + bonus_import + ",bonus_enabled_qty=" + bonus_enabled_qty + ",bonus_disabled_qty=" + bonus_disabled_qty + ", product_qty=" + product_qty);

                                if (oi.totals.ContainsKey(omc.id))
                                {
                                    oi.totals[omc.id].net_price += net_price;

                                    oi.totals[omc.id].gross_price += gross_price;
                                    oi.totals[omc.id].base_price += base_price;
                                    oi.totals[omc.id].bonus_import += bonus_import;
                                    oi.totals[omc.id].bonus_qty += bonus_enabled_qty;
                                    oi.totals[omc.id].product_qty += product_qty;

                                    oi.totals[omc.id].orderFlagsHelper.AddFlag(orderFlagsHelper.GetFlags());
                                }
                                else
                                {
                                    oi.totals[omc.id] = new OrderTotal()
                                    {
                                        net_price = net_price,
                                        base_price = base_price,
                                        bonus_import = bonus_import,
                                        gross_price = gross_price,
                                        bonus_qty = bonus_enabled_qty,
                                        product_qty = product_qty,
                                        orderFlagsHelper = orderFlagsHelper
                                    };
                                }
                            }
                        }

#if DEBUG
                    Console.WriteLine($"{oi.name}:totals:{string.Join(",\n", oi.totals.Select(p => $"{CachedData.GetMenuCategoryName(oi.id_supply_point, p.Key)}:{p.Value.net_price}"))}\n\nITEMS:::\n{sb}");
#endif
                }


                await lvOrdersCT.SetSource(items);
                await lvOrdersCT.SetCurrentState();

                lblCountsCT.Text = items.Count.ToString();
                var currentList = await lvOrdersCT.GetRows<OrderInfo>();
                decimal totals = 0;

                if (currentList != null)
                {
                    foreach (var order in currentList)
                    {
                        if (order != null)
                            totals += order.payed_balance ?? 0;
                    }
                }
                lblTotalsCT.Text = string.Format(new System.Globalization.CultureInfo("it"), "{0:c}", totals);

                if (lvOrdersCT.GetItemsView<OrderInfo>().Count == 0)
                {
                    panelNoOrdersCT.IsVisible = true;
                }
                else
                {
                    panelNoOrdersCT.IsVisible = false;
                }

#if DEBUG
                await System.IO.File.WriteAllTextAsync(FileSystem.CacheDirectory + "/bbbloadingstate.txt", loadLog.ToString());
#endif
                cancellation = null;
            }
            catch (OperationCanceledException ex)
            {
                cancellation = null;
                Debug.WriteLine($"Task was cancelled by the user. [{ex.Message}]");
            }
            finally
            {
                cancellation = null;
                IsBusy = false;
            }
        }
    }

    private async void Handle_ItemTapped(object? sender, ItemTappedEventArgs e)
    {
        if (e.Item is OrderInfo)
        {
            OrderInfo info = e.Item as OrderInfo;


            List<string> buttons = new List<string>();
            if (mode == ListViewMode.Standard)
                buttons.Add(ResourcesStrings.Get(StringID.templa_Ripeti_ordine));

            if (info.SupplyPoint != null && info.SupplyPoint.Visibility != null && info.SupplyPoint.Visibility.client_show_allergens_button)
                buttons.Add(ResourcesStrings.Get(StringID.templa_Allergene));

            List<Cancellation.Reason> cancellationReasons = await Cancellation.GetAvailableReasons();
            if (cancellationReasons != null && cancellationReasons.Count > 0)
            {
                buttons.Add("Annulla ordine");
            }

            string r = await DisplayActionSheet(ResourcesStrings.Get(StringID.Azioni), ResourcesStrings.Get(StringID.Annulla), ResourcesStrings.Get(StringID.ReportIncidenza), buttons.ToArray());
            if (r == ResourcesStrings.Get(StringID.ReportIncidenza))
            {
                OrderInfoPopup popup = new OrderInfoPopup("Informazioni Ordine", info.name, "Incidenza", info.incidence == true ? "Attiva" : "Inibita");
                await Navigation.PushModalAsync(popup);
                return;
            }
            if (r == ResourcesStrings.Get(StringID.templa_Ripeti_ordine))
            {
                if (CachedData.ExistsSupplyPoint(info.id_supply_point) == false)
                {
                    await DisplayAlert(ResourcesStrings.Get(StringID.Errore), "Supply Point non trovato : " + CachedData.MissingSupplyPoints(info.id_supply_point) + " . Aggiornale il menu.", ResourcesStrings.Get(StringID.Ok));
                    return;
                }
                if (mode == ListViewMode.Standard)
                {
                    SupplyPoint supplyPointInfo = CachedData.GetSupplyPoint(info.id_supply_point);
                    string[] intolerances = info.get_intolerances();

                    await Navigation.PushModalAsync(new PageBuy(new CatsAndProducts()
                    {
                        IdSupplyPoint = supplyPointInfo.id,
                        id_supply_point_event = info.id_supply_point_event,
                        Name = supplyPointInfo.name,
                        Intolerances = intolerances == null ? null : new List<string>(intolerances),
                        Intolerances2 = info.intolerances2 == null ? null : new List<Intolerance>(info.intolerances2),
                        MenuCategories = CachedData.GetMenuCategories(info.id_supply_point, info.id_supply_point_event)
                    },
                    new List<OrderInfo>() { info }, null));
                }
                return;
            }
            if (r == "Annulla ordine")
            {
                var cancellation = await Cancellation.ShowPopup(
                    this,
                    cancellationReasons,
                    async (result) => await Cancellation.DoIt(result, new List<OrderInfo>() { info }, this)
                );

                return;
            }
            if (r == ResourcesStrings.Get(StringID.templa_Allergene))
            {
                OrderFlagsHelper orderFlagsHelper = new OrderFlagsHelper(mode == ListViewMode.Standard ? info.total_allowed_intolerances : 0);
                AllergensMenuPopup popup = new AllergensMenuPopup(this.Navigation, new CatsAndProducts()
                {
                    IdSupplyPoint = -1,
                    id_supply_point_event = info.id_supply_point_event,
                    MenuCategories = info.MenuCategories.Select(omc => new MenuCategory()
                    {
                        Name = CachedData.GetMenuCategoryName(info.id_supply_point, omc.id),
                        Items = omc.items
                    }).ToList(),
                    Summaries = info.SupplyPoint != null && info.SupplyPoint.Summaries != null ? new List<SupplyPointEventSummary>(info.SupplyPoint.Summaries) : null,
                    isCart = false
                }, true, orderFlagsHelper);
                await Navigation.PushModalAsync(popup);
            }
        }
    }

    private async void Home_Loaded_1(object sender, EventArgs e)
    {
        if (Application.Current.RequestedTheme == AppTheme.Dark)
        {
            gridAll.BackgroundColor = Color.FromArgb("#000000");
        }
        else
        {
            gridAll.BackgroundColor = Color.FromArgb("#EFF3F7");
        }
    }

    private async void btnBack_Clicked(object sender, EventArgs e)
    {
        if (this.IsBusy || (sender as View)?.InputTransparent == true
           || (sender as View)?.StyleId == null)
            return;

        (sender as View).InputTransparent = true;

        try
        {
            string previousPage = PageID.PageMenu;
            if (PreviousPageHelper.PreviousPageID != null)
                previousPage = PreviousPageHelper.PreviousPageID;

            BasePage page = await Session.CurrentSession.PagePool.Retrieve(this.Navigation, previousPage);

            if (page != null)
            {
                await Navigation.PushAsync(page, false);
                Navigation.RemovePage(this);
            }
        }
        finally
        {
            (sender as View).InputTransparent = false;
        }
    }

    public void RefreshButtonText()
    {
        ViewModelData.RefreshButtonText_DateRangeFilter(btnFilterDate, this);
        ViewModelData.RefreshButtonText_SupplyPointFilter(btnFilterSupplyPoints, this);
        ViewModelData.RefreshButtonText_StateFilter(btnState, this);
    }

    private void btnFilterDate_Clicked(object sender, EventArgs e)
    {
        ViewModelData.ShowDateRangeFilter(this);
    }

    private void btnFilterSupplyPoints_Clicked(object sender, EventArgs e)
    {
        ViewModelData.ShowSupplyPointFilter(this);
    }
    private void btnState_Clicked(object sender, EventArgs e)
    {
        ViewModelData.ShowStateFilter(this);
    }

    private void btnAllOrder_Clicked(object sender, EventArgs e)
    {
        SetMode(ListViewMode.Standard);
    }

    private void btnCalculatedTotals_Clicked(object sender, EventArgs e)
    {
        SetMode(ListViewMode.Calculated_totals);
    }

    public DateTime? from_date { set
        {
            fromDate = value;
        }
    }

    public DateTime? to_date {
        set
        {
            toDate = value;
        }
    }

    public List<int> selected_supply_points {
        set
        {
            selectedSupplyPoints = value;
        }
    }

    public List<OrderState> state_filter { set
        {
            this.StateFilter = value;
        }
    }

    private async void SetMode(ListViewMode mode)
    {
        this.mode = mode;
        if (mode == ListViewMode.Standard)
        {
            gridCalculatedTotals.IsVisible = false;
            gridAll.IsVisible = true;
            await RefreshData();

        }
        else
        {
            gridAll.IsVisible = false;
            gridCalculatedTotals.IsVisible = true;
            await RefreshCalculatedTotalData();
        }
    }

}
