/*
 * Builds the order archive page in code: a title bar with a back button, three filter buttons, a
 * two-button mode bar and a body holding two order panels in one cell. CreateOrdersPanel builds
 * each panel, a list with an empty-message overlay and a totals footer, and hands its controls
 * back through out parameters into the page's fields. The second panel, for calculated totals,
 * starts hidden, so the all-orders panel shows first.
 */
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
    static readonly Color HeaderColor = Color.FromArgb("#30784C");
    static readonly Color ButtonColor = Color.FromArgb("#4F8C67");
    static readonly Color LightColor = Color.FromArgb("#F0F3F4");

    /// <summary>
    /// Each control field is assigned once in InitializeComponent; the list, empty-panel and label
    /// fields of both panels come from the out parameters of CreateOrdersPanel.
    /// </summary>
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

    /// <summary>
    /// Root rows are a fixed 50-unit title row, an auto-sized header and a star body; the title and
    /// back button share cell 0,0, with the button aligned left over the centred title.
    /// </summary>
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
        lvOrders.ItemTemplate = new DataTemplate(CreateOrderItemCell);
        body.Add(gridAll, 0, 1);

        gridCalculatedTotals = new Grid { StyleId = "gridCalculatedTotals", IsVisible = false };
        gridCalculatedTotals.Add(CreateOrdersPanel("CT", out lvOrdersCT, out panelNoOrdersCT, out lblCountsCT, out lblTotalsCT));
        lvOrdersCT.ItemTemplate = new DataTemplate(new OrderRowTemplate().LoadDataTemplate);
        body.Add(gridCalculatedTotals, 0, 1);

        root.Add(body, 0, 2);

        Content = root;
    }

    /// <summary>
    /// Filter buttons sit in three equal star columns and differ only by StyleId and text.
    /// </summary>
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

    /// <summary>
    /// Value labels are bold with a minimum width of 150; caption labels keep normal weight. Both
    /// align their text to the end.
    /// </summary>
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

    /// <summary>
    /// The suffix tells the two panels' StyleIds apart: "" gives lvOrders, "CT" gives lvOrdersCT.
    /// </summary>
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

        // RecycleElement reuses cell views as rows scroll, so a row's content has to come from its
        // bindings.
        list = new ListView(ListViewCachingStrategy.RecycleElement)
        {
            StyleId = "lvOrders" + suffix,
            Margin = new Thickness(0, 10, 0, 0),
            BackgroundColor = Colors.Transparent,
            HasUnevenRows = true,
            SeparatorColor = Colors.Transparent
        };
        // Both lists use the same tap handler.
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
        // The empty message lies in row 0 over the list and starts hidden.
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

        // Star widths 3 and 1 give captions three quarters of the width and values one quarter;
        // the two rows pair each caption with its value.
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
        // Grid.Add takes column then row, so captions go down column 0 and values down column 1.
        totalsGrid.Add(CreateTotalsLabel("Numero ordini : ", false), 0, 0);
        totalsGrid.Add(CreateTotalsLabel("Totale : ", false), 0, 1);

        // Values start with no text.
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
}
