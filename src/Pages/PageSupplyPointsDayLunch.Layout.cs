/*
 * Builds the page in code as a root grid holding panelCommon. The first row of panelCommon is a
 * fixed header, and its second row holds panelComune, shown, and panelMenu, hidden. Each list gets
 * a DataTemplate whose LoadTemplate calls a row-template loader, which is given the list's chain
 * of ancestors and this page.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace com.albedex.fendaria.Pages;

public partial class PageSupplyPointsDayLunch : Microsoft.Maui.Controls.ContentPage 
{
	private Grid panelCommon, panelComune, panelMenu;
	private Label viewTitle, lblRist;
	private Entry eSupply, Note;
	private Button btnSearch, btnAnnulla, btnBook, btnCancel, btnCancelMenu;
	private ListView turni, points, lstMenus, primi;
	private Frame scMenu, Menu;

	/// <summary>
	/// Each named element is registered in the page's name scope and gets its name as StyleId
	/// unless a StyleId is already set.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]  [global::System.Diagnostics.CodeAnalysis.MemberNotNull("panelCommon")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("panelComune")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("viewTitle")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("eSupply")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("btnSearch")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("turni")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("points")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("btnAnnulla")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("panelMenu")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("lblRist")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("scMenu")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("lstMenus")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("Menu")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("Note")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("primi")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("btnBook")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("btnCancel")][global::System.Diagnostics.CodeAnalysis.MemberNotNull("btnCancelMenu")]
	private void InitializeComponent()
	{
		var rootGrid = new Grid();
		panelCommon = new Grid();
		var headerGrid = new Grid();
		var headerTitle = new Label();
		panelComune = new Grid();
		var supplyHeader = new StackLayout();
		viewTitle = new Label();
		var supplySubtitle = new Label();
		var searchFrame = new Frame();
		var searchGrid = new Grid();
		eSupply = new Entry();
		btnSearch = new Button();
		var supplyBackground = new Grid();
		var supplyBackgroundTop = new Grid();
		var listBorder = new Border();
		var listGrid = new Grid();
		turni = new ListView();
		var turniTemplate = new DataTemplate();
		points = new ListView();
		var pointsTemplate = new DataTemplate();
		var cancelGrid = new Grid();
		btnAnnulla = new Button();
		panelMenu = new Grid();
		var menuHeader = new StackLayout();
		lblRist = new Label();
		var menuBackground = new Grid();
		var menuBackgroundTop = new Grid();
		scMenu = new Frame();
		var menuListGrid = new Grid();
		var menuListStack = new StackLayout();
		var menuListTitle = new Label();
		lstMenus = new ListView();
		var menusTemplate = new DataTemplate();
		Menu = new Frame();
		var menuStack = new StackLayout();
		Note = new Entry();
		primi = new ListView();
		var dishesTemplate = new DataTemplate();
		var buttonsGrid = new Grid();
		var buttonsStack = new StackLayout();
		btnBook = new Button();
		btnCancel = new Button();
		btnCancelMenu = new Button();

		var nameScope = global::Microsoft.Maui.Controls.Internals.NameScope.GetNameScope(this) ?? new global::Microsoft.Maui.Controls.Internals.NameScope();
		global::Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(this, nameScope);

		void Register(string name, Element element)
		{
			nameScope.RegisterName(name, element);
			if (element.StyleId == null)
				element.StyleId = name;
		}

		Register("panelCommon", panelCommon);
		Register("panelComune", panelComune);
		Register("viewTitle", viewTitle);
		Register("eSupply", eSupply);
		Register("btnSearch", btnSearch);
		Register("turni", turni);
		Register("points", points);
		Register("btnAnnulla", btnAnnulla);
		Register("panelMenu", panelMenu);
		Register("lblRist", lblRist);
		Register("scMenu", scMenu);
		Register("lstMenus", lstMenus);
		Register("Menu", Menu);
		Register("Note", Note);
		Register("primi", primi);
		Register("btnBook", btnBook);
		Register("btnCancel", btnCancel);
		Register("btnCancelMenu", btnCancelMenu);

		this.SetValue(VisualElement.BackgroundColorProperty, new Color(0.1882353f, 0.47058824f, 0.29803923f, 1f));
		this.SetValue(NavigationPage.HasNavigationBarProperty, false);

		panelCommon.SetValue(VisualElement.IsVisibleProperty, true);
		panelCommon.SetValue(Grid.RowSpacingProperty, (double)0);
		panelCommon.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		panelCommon.RowDefinitions.Add(new RowDefinition());

		headerGrid.SetValue(Grid.RowProperty, 0);
		headerGrid.SetValue(VisualElement.BackgroundColorProperty, new Color(0.1882353f, 0.47058824f, 0.29803923f, 1f));
		headerGrid.SetValue(VisualElement.HeightRequestProperty, (double)70);
		var headerPadding = new OnPlatform<Thickness>();
		headerPadding.Platforms.Add(new On { Platform = new List<string>(1) { "iOS" }, Value = "30, 30 , 30 , 0" });
		headerPadding.Platforms.Add(new On { Platform = new List<string>(1) { "Android" }, Value = "30, 0" });
		headerGrid.SetValue(Microsoft.Maui.Controls.Layout.PaddingProperty, (Thickness)headerPadding);
		headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
		headerGrid.ColumnDefinitions.Add(new ColumnDefinition());
		headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
		headerTitle.SetValue(Grid.ColumnProperty, 1);
		headerTitle.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
		headerTitle.SetValue(Label.FontSizeProperty, (double)20);
		headerTitle.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
		headerTitle.SetValue(Label.TextProperty, "Daylunch");
		headerTitle.SetValue(Label.TextColorProperty, Colors.White);
		headerTitle.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
		headerGrid.Children.Add(headerTitle);
		panelCommon.Children.Add(headerGrid);

		panelComune.SetValue(Grid.RowProperty, 1);
		panelComune.SetValue(VisualElement.BackgroundColorProperty, new Color(0.9411765f, 0.9529412f, 0.95686275f, 1f));
		panelComune.SetValue(VisualElement.IsVisibleProperty, true);
		panelComune.SetValue(Grid.RowSpacingProperty, (double)0);
		panelComune.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		panelComune.RowDefinitions.Add(new RowDefinition());
		panelComune.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

		supplyHeader.SetValue(View.MarginProperty, new Thickness(0));
		supplyHeader.SetValue(Microsoft.Maui.Controls.Layout.PaddingProperty, new Thickness(30, 0, 30, 30));
		supplyHeader.SetValue(VisualElement.BackgroundColorProperty, new Color(0.1882353f, 0.47058824f, 0.29803923f, 1f));
		viewTitle.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
		viewTitle.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Medium, viewTitle.GetType()));
		viewTitle.SetValue(Label.TextColorProperty, Colors.White);
		viewTitle.SetValue(Label.TextProperty, "Seleziona il Punto di Consumo");
		supplyHeader.Children.Add(viewTitle);
		supplySubtitle.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Small, supplySubtitle.GetType()));
		supplySubtitle.SetValue(Label.TextColorProperty, Colors.White);
		supplySubtitle.SetValue(Label.TextProperty, "Cerca e seleziona dove vuoi prenotare");
		supplyHeader.Children.Add(supplySubtitle);
		searchFrame.SetValue(Microsoft.Maui.Controls.Frame.CornerRadiusProperty, 8f);
		searchFrame.SetValue(Microsoft.Maui.Controls.Frame.HasShadowProperty, false);
		searchFrame.SetValue(VisualElement.IsVisibleProperty, false);
		searchGrid.ColumnDefinitions.Add(new ColumnDefinition());
		searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
		eSupply.SetValue(Entry.KeyboardProperty, Keyboard.Default);
		eSupply.SetValue(Entry.PlaceholderProperty, "Seleziona il Punto di Consumo");
		searchGrid.Children.Add(eSupply);
		btnSearch.SetValue(Grid.ColumnProperty, 1);
		btnSearch.SetValue(VisualElement.BackgroundColorProperty, new Color(0.5176471f, 0.74509805f, 0.8392157f, 1f));
		btnSearch.SetValue(VisualElement.IsEnabledProperty, true);
		btnSearch.SetValue(Button.TextProperty, "Cerca");
		btnSearch.SetValue(Button.TextColorProperty, Colors.White);
		searchGrid.Children.Add(btnSearch);
		searchFrame.SetValue(ContentView.ContentProperty, searchGrid);
		supplyHeader.Children.Add(searchFrame);
		panelComune.Children.Add(supplyHeader);

		supplyBackground.SetValue(Grid.RowProperty, 1);
		supplyBackground.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
		supplyBackground.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
		supplyBackgroundTop.SetValue(VisualElement.BackgroundColorProperty, new Color(0.1882353f, 0.47058824f, 0.29803923f, 1f));
		supplyBackground.Children.Add(supplyBackgroundTop);
		panelComune.Children.Add(supplyBackground);

		listBorder.SetValue(Grid.RowProperty, 1);
		listBorder.SetValue(View.MarginProperty, new Thickness(30, 30));
		listBorder.SetValue(Border.PaddingProperty, new Thickness(16));
		listBorder.SetValue(VisualElement.BackgroundColorProperty, Colors.White);
		listBorder.SetValue(Border.StrokeProperty, new SolidColorBrush(new Color(0.8980392f, 0.90588236f, 0.92156863f, 1f)));
		listBorder.SetValue(Border.StrokeShapeProperty, new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = new CornerRadius(8, 8, 8, 8) });
		listBorder.SetValue(Border.StrokeThicknessProperty, (double)1);
		listBorder.SetValue(View.VerticalOptionsProperty, LayoutOptions.Fill);

		turni.SetValue(VisualElement.BackgroundColorProperty, Colors.White);
		turni.SetValue(ListView.HasUnevenRowsProperty, true);
		turni.SetValue(VisualElement.IsVisibleProperty, false);
		var turniLoader = new ShiftRowTemplate();
		turniLoader.parentValues = new object[] { turniTemplate, turni, listGrid, listBorder, panelComune, panelCommon, rootGrid, this };
		turniLoader.root = this;
		turniTemplate.LoadTemplate = new Func<object>(turniLoader.LoadDataTemplate);
		turni.SetValue(ListView.ItemTemplateProperty, turniTemplate);
		listGrid.Children.Add(turni);

		points.SetValue(ListView.HasUnevenRowsProperty, true);
		points.SetValue(VisualElement.IsVisibleProperty, false);
		var pointsLoader = new SupplyPointRowTemplate();
		pointsLoader.parentValues = new object[] { pointsTemplate, points, listGrid, listBorder, panelComune, panelCommon, rootGrid, this };
		pointsLoader.root = this;
		pointsTemplate.LoadTemplate = new Func<object>(pointsLoader.LoadDataTemplate);
		points.SetValue(ListView.ItemTemplateProperty, pointsTemplate);
		listGrid.Children.Add(points);
		listBorder.SetValue(Border.ContentProperty, listGrid);
		panelComune.Children.Add(listBorder);

		cancelGrid.SetValue(Grid.RowProperty, 2);
		btnAnnulla.SetValue(View.MarginProperty, new Thickness(30, 5));
		btnAnnulla.SetValue(VisualElement.BackgroundColorProperty, Colors.LightGray);
		btnAnnulla.SetValue(Button.CornerRadiusProperty, 10);
		btnAnnulla.SetValue(Button.TextProperty, "Annulla");
		btnAnnulla.SetValue(Button.TextColorProperty, Colors.DimGray);
		cancelGrid.Children.Add(btnAnnulla);
		panelComune.Children.Add(cancelGrid);
		panelCommon.Children.Add(panelComune);

		panelMenu.SetValue(Grid.RowProperty, 1);
		panelMenu.SetValue(VisualElement.BackgroundColorProperty, new Color(0.9411765f, 0.9529412f, 0.95686275f, 1f));
		panelMenu.SetValue(VisualElement.IsVisibleProperty, false);
		panelMenu.SetValue(Grid.RowSpacingProperty, (double)0);
		panelMenu.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		panelMenu.RowDefinitions.Add(new RowDefinition());
		panelMenu.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

		menuHeader.SetValue(Grid.RowProperty, 0);
		menuHeader.SetValue(Microsoft.Maui.Controls.Layout.PaddingProperty, new Thickness(30, 0, 30, 30));
		menuHeader.SetValue(VisualElement.BackgroundColorProperty, new Color(0.1882353f, 0.47058824f, 0.29803923f, 1f));
		lblRist.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
		lblRist.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Medium, lblRist.GetType()));
		lblRist.SetValue(Label.TextColorProperty, Colors.White);
		lblRist.SetValue(Label.TextProperty, "ENTE ESEMPIO");
		menuHeader.Children.Add(lblRist);
		panelMenu.Children.Add(menuHeader);

		menuBackground.SetValue(Grid.RowProperty, 1);
		menuBackground.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
		menuBackground.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
		menuBackgroundTop.SetValue(VisualElement.BackgroundColorProperty, new Color(0.1882353f, 0.47058824f, 0.29803923f, 1f));
		menuBackground.Children.Add(menuBackgroundTop);
		panelMenu.Children.Add(menuBackground);

		scMenu.SetValue(Grid.RowProperty, 1);
		scMenu.SetValue(View.MarginProperty, new Thickness(30, 0));
		scMenu.SetValue(Microsoft.Maui.Controls.Frame.CornerRadiusProperty, 8f);
		scMenu.SetValue(Microsoft.Maui.Controls.Frame.HasShadowProperty, false);
		scMenu.SetValue(VisualElement.IsVisibleProperty, false);
		scMenu.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
		menuListTitle.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
		menuListTitle.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Subtitle, menuListTitle.GetType()));
		menuListTitle.SetValue(Label.TextProperty, "Selezionare il menu");
		menuListTitle.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
		menuListStack.Children.Add(menuListTitle);
		lstMenus.SetValue(ListView.HasUnevenRowsProperty, true);
		var menusLoader = new MenuRowTemplate();
		menusLoader.parentValues = new object[] { menusTemplate, lstMenus, menuListStack, menuListGrid, scMenu, panelMenu, panelCommon, rootGrid, this };
		menusLoader.root = this;
		menusTemplate.LoadTemplate = new Func<object>(menusLoader.LoadDataTemplate);
		lstMenus.SetValue(ListView.ItemTemplateProperty, menusTemplate);
		menuListStack.Children.Add(lstMenus);
		menuListGrid.Children.Add(menuListStack);
		scMenu.SetValue(ContentView.ContentProperty, menuListGrid);
		panelMenu.Children.Add(scMenu);

		Menu.SetValue(Grid.RowProperty, 1);
		Menu.SetValue(View.MarginProperty, new Thickness(30, 0));
		Menu.SetValue(Microsoft.Maui.Controls.Frame.CornerRadiusProperty, 8f);
		Menu.SetValue(Microsoft.Maui.Controls.Frame.HasShadowProperty, false);
		Menu.SetValue(VisualElement.IsVisibleProperty, false);
		Menu.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
		Note.SetValue(Grid.RowProperty, 1);
		Note.SetValue(View.MarginProperty, new Thickness(0, 0, 0, 10));
		Note.SetValue(VisualElement.IsVisibleProperty, false);
		Note.SetValue(Entry.KeyboardProperty, Keyboard.Text);
		Note.SetValue(Entry.PlaceholderProperty, "Inserisci note");
		Note.SetValue(Entry.TextColorProperty, Colors.DimGray);
		menuStack.Children.Add(Note);
		primi.SetValue(ListView.HasUnevenRowsProperty, true);
		primi.SetValue(VisualElement.HeightRequestProperty, (double)800);
		primi.SetBinding(ListView.ItemsSourceProperty, new Binding("Dishes"));
		primi.SetValue(ListView.SelectionModeProperty, ListViewSelectionMode.None);
		primi.SetValue(ListView.SeparatorVisibilityProperty, SeparatorVisibility.None);
		var dishesLoader = new DishGroupRowTemplate();
		dishesLoader.parentValues = new object[] { dishesTemplate, primi, menuStack, Menu, panelMenu, panelCommon, rootGrid, this };
		dishesLoader.root = this;
		dishesTemplate.LoadTemplate = new Func<object>(dishesLoader.LoadDataTemplate);
		primi.SetValue(ListView.ItemTemplateProperty, dishesTemplate);
		menuStack.Children.Add(primi);
		Menu.SetValue(ContentView.ContentProperty, menuStack);
		panelMenu.Children.Add(Menu);

		buttonsGrid.SetValue(Grid.RowProperty, 2);
		btnBook.SetValue(View.MarginProperty, new Thickness(30, 10, 30, 0));
		btnBook.SetValue(VisualElement.BackgroundColorProperty, Colors.LightGreen);
		btnBook.SetValue(Button.CornerRadiusProperty, 10);
		btnBook.SetValue(VisualElement.IsVisibleProperty, false);
		btnBook.SetValue(Button.TextProperty, "Prenota");
		btnBook.SetValue(Button.TextColorProperty, Colors.White);
		buttonsStack.Children.Add(btnBook);
		btnCancel.SetValue(View.MarginProperty, new Thickness(30, 5));
		btnCancel.SetValue(VisualElement.BackgroundColorProperty, Colors.LightGray);
		btnCancel.SetValue(Button.CornerRadiusProperty, 10);
		btnCancel.SetValue(Button.TextProperty, "Annulla");
		btnCancel.SetValue(Button.TextColorProperty, Colors.DimGray);
		buttonsStack.Children.Add(btnCancel);
		btnCancelMenu.SetValue(View.MarginProperty, new Thickness(30, 5));
		btnCancelMenu.SetValue(VisualElement.BackgroundColorProperty, Colors.LightGray);
		btnCancelMenu.SetValue(Button.CornerRadiusProperty, 10);
		btnCancelMenu.SetValue(VisualElement.IsVisibleProperty, false);
		btnCancelMenu.SetValue(Button.TextProperty, "Annulla");
		btnCancelMenu.SetValue(Button.TextColorProperty, Colors.DimGray);
		buttonsStack.Children.Add(btnCancelMenu);
		buttonsGrid.Children.Add(buttonsStack);
		panelMenu.Children.Add(buttonsGrid);
		panelCommon.Children.Add(panelMenu);

		rootGrid.Children.Add(panelCommon);
		this.SetValue(ContentPage.ContentProperty, rootGrid);
	}
}
