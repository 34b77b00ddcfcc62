/*
 * Shows one lunch menu for a supply point, date and service, and lets the user pick dishes by
 * group, narrow them by text or by excluded allergens, then move on to a basket page. The
 * constructor stores the selection and may open unread news. The first OnAppearing sends the menu
 * request, and Menu_OnComplete fills DishesGroup and pMenu, builds the group and allergen button
 * bars, and binds the list. DishesGroup stays the master data: narrowed views are new DishGroup
 * copies built from it, while booking and the reset in OnAppearing read DishesGroup directly.
 * selectedAllergeneButtons is the state that both the search handler and the allergen buttons
 * consult.
 */
using com.albedex.fendaria.Behaviors;
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.HTTP;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Logs.Entities;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Maui.Platform;

namespace com.albedex.fendaria.Pages
{
    public partial class PageDishesDayLunchNew : ContentPage
    {
        /// <summary>
        /// The menu chosen before this page. Its IDMenu becomes the id of the menu request, and it
        /// is passed on to the basket page.
        /// </summary>
        private IdMenu ItemSelected;
        private DateTime date;
        private string service;


        /// <summary>
        /// Maps a group description to its jump button and is rebuilt by LoadFilterPiatti. If two
        /// groups share a description, only the later button stays here, though both are shown.
        /// </summary>
        private readonly Dictionary<string, Button> filterButtons = new();
        /// <summary>
        /// Keyed by allergen Name, so two allergens with different Id but equal Name leave only the
        /// later button here, though both buttons are shown.
        /// </summary>
        private readonly Dictionary<string, Button> filterAllergeniButtons = new();

        /// <summary>
        /// Static, so the value set by the newest page instance is the one any reader sees.
        /// </summary>
        public static Turni TurnoSelected { get; set; }

        /// <summary>
        /// The group button currently highlighted. It is null until a group button is clicked and
        /// is reset to null on each rebuild.
        /// </summary>
        private Button selectedButton;
        private Button selectedAllergeneButton;
        /// <summary>
        /// Every allergen button the user has toggled on, with its Allergen as BindingContext.
        /// Dishes containing any of those allergens are hidden both in the search view and in the
        /// allergen view.
        /// </summary>
        private List<Button> selectedAllergeneButtons = new List<Button>();
        /// <summary>
        /// Makes OnAppearing load the menu just once. Later appearances, such as coming back from
        /// the basket, reset selections instead.
        /// </summary>
        private bool _isFirstTime = true;
        private bool _isManualFilterClick;

        /// <summary>
        /// One entry per menu group, holding only Id and Description copied from DishesGroup, and
        /// read by LoadFilterPiatti to build the buttons.
        /// </summary>
        public List<DishGroupFilter> DishesGroupFilter;
        /// <summary>
        /// The full menu as received. It stays null until Menu_OnComplete runs.
        /// </summary>
        public List<DishGroup> DishesGroup;
        /// <summary>
        /// Set from the menu response and handed to the basket page together with DishesGroup.
        /// </summary>
        public MenuItemDayLunch pMenu;
        public SupplyPointDayLunch pSupply;

        public PageDishesDayLunchNew(
            IdMenu selectedItem,
            DateTime _date,
            string _service,
            SupplyPointDayLunch _pSupply,
            Turni turnoSelected)
        {
            // The named controls must exist before AttachEvents subscribes to them, so
            // InitializeComponent runs first.
            InitializeComponent();
            AttachEvents();

            ItemSelected = selectedItem;
            TurnoSelected = turnoSelected;
            date = _date;
            service = _service;
            pSupply = _pSupply;

            // pSupply is dereferenced here, so the caller must pass a non-null supply point.
            lblRist.Text = pSupply.Description;

            btnSupplyNews.IsVisible = false;
            // The news button is shown only when the supply point has at least one news item.
            btnSupplyNews.IsVisible = _pSupply.News != null && _pSupply.News.Count > 0;

            // Unread news opens on its own only when both News and NewsToRead are non-empty. An
            // empty or null NewsToRead skips the dialog.
            if (_pSupply.News != null && _pSupply.News.Count > 0 && _pSupply.NewsToRead != null && _pSupply.NewsToRead.Count > 0)
            {
                OpenDialogSupplyPointNews(true);
            }
        }

        private void OpenDialogSupplyPointNews(bool onlyToRead)
        {
            // Collects either all news or, with onlyToRead, just the items whose ID is in
            // NewsToRead. For example, News IDs 1, 2 and 3 with NewsToRead {2} give one item. The
            // list only decides whether to open: the dialog receives pSupply and the flag.
            var news = new List<NewsItem>();
            for (int i = 0; i < pSupply.News.Count; i++)
            {
                if (!onlyToRead || pSupply.NewsToRead.Contains(pSupply.News[i].ID))
                {
                    news.Add(pSupply.News[i]);
                }
            }

            // In unread-only mode with no match, for example NewsToRead holding only IDs absent
            // from News, no dialog opens. With onlyToRead false the dialog opens even when nothing
            // matched.
            if (onlyToRead && news.Count == 0)
            {
                return;
            }

            // Not awaited, so the caller, including the constructor, goes on while the modal is
            // pushed.
            Navigation.PushModalAsync(new dialogSupplyPointNews(pSupply, onlyToRead));
        }

        private void AttachEvents()
        {
            btnCancel.Clicked += btnCancel_Clicked;
            btnBook.Clicked += btnBook_Clicked;
            tbSearch.TextChanged += TbSearch_TextChanged;
            btnSupplyNews.Clicked += btnSupplyNews_Clicked;
        }

        private void btnSupplyNews_Clicked(object sender, EventArgs e)
        {
            // Passing false shows every news item, read or not.
            OpenDialogSupplyPointNews(false);
        }

        private async void TbSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A null text becomes an empty query. Otherwise the text is trimmed and lower-cased,
            // so " Pasta " becomes "pasta" and matches "Pasta al pomodoro" after that description
            // is lower-cased too.
            var query = e.NewTextValue?.Trim().ToLowerInvariant() ?? "";

            if (string.IsNullOrWhiteSpace(query))
            {
                // With no allergen selected, the master list is bound as is. Otherwise each group
                // is copied keeping only dishes free of every selected allergen, and groups left
                // empty are dropped. Dishes whose Allergens is null always stay.
                primi.ItemsSource = selectedAllergeneButtons.Count == 0 ? DishesGroup : DishesGroup
                    .Select(g => new DishGroup
                    {
                        Id = g.Id,
                        Description = g.Description,
                        Icon = g.Icon,
                        Dishes = g.Dishes.Where(d => d.Allergens == null || !d.Allergens.Any(a => selectedAllergeneButtons.Any(b => ((Allergen)b.BindingContext).Id == a.Id))).ToList(),
                        BookedDishes = g.BookedDishes
                    })
                    .Where(g => g.Dishes.Any())
                    .ToList();
                filterScroll.IsVisible = true;

                if (selectedButton != null)
                {
                    SelectFilterByDescription(selectedButton.Text);
                }

                return;
            }

            // Queries typed before the menu has loaded do nothing beyond this point.
            if (DishesGroup == null)
            {
                return;
            }

            // Group buttons scroll to groups of the full list, so their bar is hidden while search
            // results are shown.
            filterScroll.IsVisible = false;

            // The copies carry only Id, Description and Dishes. A dish is kept only when its
            // description is not blank, contains the query, and has none of the selected
            // allergens.
            var filteredGroups = DishesGroup
                .Select(g => new DishGroup
                {
                    Id = g.Id,
                    Description = g.Description,
                    Dishes = g.Dishes
                        .Where(d =>
                        !string.IsNullOrWhiteSpace(d.piattoDesc) &&
                        d.piattoDesc.ToLowerInvariant().Contains(query) &&
                        (d.Allergens == null || !d.Allergens.Any(a => selectedAllergeneButtons.Any(b => ((Allergen)b.BindingContext).Id == a.Id))))
                        .ToList()
                })
                .Where(g => g.Dishes.Any())
                .ToList();

            primi.ItemsSource = filteredGroups;
        }

        private async void btnBook_Clicked(object sender, EventArgs e)
        {
            // Gathers the piattoID of each selected dish not described "Nulla", only to check that
            // at least one exists. The basket page receives the whole DishesGroup and pMenu, not
            // this list. A menu where only "Nulla" is selected gives a count of 0 and the alert.
            var selectedDishes = new List<string>();
            for (int i = 0; i < DishesGroup.Count; i++)
            {
                for (int j = 0; j < DishesGroup[i].Dishes.Count; j++)
                {
                    if (DishesGroup[i].Dishes[j].Selected == true && DishesGroup[i].Dishes[j].piattoDesc != "Nulla")
                    {
                        selectedDishes.Add(DishesGroup[i].Dishes[j].piattoID);
                    }
                }
            }

            if (selectedDishes.Count == 0)
            {
                await DisplayAlert("", "Per prenotare devi selezionare almeno un piatto.", "Ok");
                return;
            }
            Navigation.PushAsync(new PageDishesDayLunchNewBasket(ItemSelected, date, service, pSupply, DishesGroup, pMenu));
        }

        private async void Booking_OnComplete(object sender, EventArgs e)
        {
            HTTPSetBookingDayLunch request = (HTTPSetBookingDayLunch)sender;

            if (request.booking.Code)
            {
                await DisplayAlert("AVVISO", "Pasto prenotato", "Ok");
                Navigation.PopToRootAsync();
            }
            else if (request.booking.MessageShowError != null)
            {
                await Navigation.PushModalAsync(new dialogShowErrorSetBooking(request.booking.MessageShowError));
            }
            else
            {
                await DisplayAlert("AVVISO", request.booking.MessageShow, "Ok");
            }
        }

        private void btnCancel_Clicked(object sender, EventArgs e)
        {
            // Logs the cancel as a user action under the page name before popping back.
            HonestlyticsManager.RegisterEvent("PageDishesDayLunch", "btnCancel_Clicked", UserEventType.user_action);


            Navigation.PopAsync();
        }

        private void StartHTTPMenu(IdMenu pMenus)
        {
            // Asks for the full menu detail of the chosen menu on this page's date and service.
            // The result arrives through OnComplete, so Menu_OnComplete is subscribed before
            // Execute.
            HTTPGetMenuDayLunch request = new HTTPGetMenuDayLunch();
            request.id = pMenus.IDMenu.ToString();
            request.date = date;
            request.services = this.service;
            request.FullDetail = true;
            request.OnComplete += Menu_OnComplete;
            request.Execute();
        }

        private async void Menu_OnComplete(object sender, EventArgs e)
        {
            // The book button appears only once a menu response has arrived.
            btnBook.IsVisible = true;

            HTTPGetMenuDayLunch request = (HTTPGetMenuDayLunch)sender;
            // servicesDetails must be non-null, since the group list below is derived from it with
            // Select.
            this.DishesGroup = request.servicesDetails;
            pMenu = request.pMenuServices;

            DishesGroupFilter = DishesGroup
                .Select(d => new DishGroupFilter
                {
                    Id = d.Id,
                    Description = d.Description
                })
                .ToList();

            // Order matters: LoadFilterPiatti reads the DishesGroupFilter built just above, and
            // the list is bound after both bars exist.
            LoadFilterPiatti();
            LoadFilterAllergeni();


            primi.ItemsSource = DishesGroup;
        }

        private void LoadFilterAllergeni()
        {
            // Distinct allergens across all dishes by Id, keeping the first instance seen. For
            // example, dishes with allergens {1,3} and {3,7} yield buttons for 1, 3 and 7.
            var allAllergens = DishesGroup
                .SelectMany(g => g.Dishes)
                .Where(d => d.Allergens != null)
                .SelectMany(d => d.Allergens)
                .GroupBy(a => a.Id)
                .Select(g => g.First())
                .ToList();

            // The allergen bar is hidden when no dish lists any allergen.
            filterAllergeniScroll.IsVisible = allAllergens.Count > 0;
            hsFilterAllergeni.Children.Clear();
            filterAllergeniButtons.Clear();
            selectedAllergeneButton = null;

            int colorCounter = 0;
            foreach (var allergene in allAllergens)
            {
                bool isSelected = false;
                int cornerRadius = 10;

                var btn = new Button
                {
                    ImageSource = ImageSource.FromUri(new Uri(allergene.URI)),
                    BackgroundColor = isSelected ? Color.FromArgb("#ff6437") : Color.FromArgb("#E0E0E0"),
                    BindingContext = allergene,
                    FontAttributes = isSelected ? FontAttributes.Bold : FontAttributes.None,
                    CornerRadius = cornerRadius,
                    BorderWidth = 0,
                    Padding = 4,
                };

                btn.HeightRequest = 45;
                btn.WidthRequest = 45;

                if (isSelected)
                {
                    selectedAllergeneButton = btn;
                }

                // Toggles this allergen in selectedAllergeneButtons and recolours the button,
                // orange when on and grey when off. The list is then rebuilt from DishesGroup
                // without dishes that contain any selected allergen.
                btn.Clicked += async (s, e) =>
                {
                    var clickedBtn = (Button)s;
                    var allergene = (Allergen)clickedBtn.BindingContext;

                    if (selectedAllergeneButtons.Contains(clickedBtn))
                    {
                        // deseleziona
                        clickedBtn.BackgroundColor = Color.FromArgb("#E0E0E0");
                        clickedBtn.FontAttributes = Microsoft.Maui.Controls.FontAttributes.None;
                        selectedAllergeneButtons.Remove(clickedBtn);

                        if (selectedAllergeneButton == clickedBtn)
                            selectedAllergeneButton = null;
                    }
                    else
                    {
                        // seleziona
                        clickedBtn.BackgroundColor = Color.FromArgb("#ff6437");
                        clickedBtn.FontAttributes = Microsoft.Maui.Controls.FontAttributes.Bold;
                        selectedAllergeneButtons.Add(clickedBtn);
                        selectedAllergeneButton = clickedBtn;
                    }
                    if (selectedAllergeneButtons.Count > 0)
                    {
                        // Ids are compared as strings through a set, so each dish check is a
                        // lookup. For example, with 1 and 7 selected, a dish with {3,7} is hidden
                        // and a dish with {3} stays.
                        var selectedAllergenIds = new HashSet<string>(
                            selectedAllergeneButtons.Select(b => ((Allergen)b.BindingContext).Id.ToString())
                        );

                        var filteredGroups = DishesGroup
                            .Select(g => new DishGroup
                            {
                                Id = g.Id,
                                Description = g.Description,
                                Icon = g.Icon,
                                Dishes = g.Dishes
                                          .Where(d => d.Allergens == null || !d.Allergens.Any(a => selectedAllergenIds.Contains(a.Id.ToString())))
                                          .ToList(),
                                BookedDishes = g.BookedDishes
                            })
                            .Where(g => g.Dishes.Any())
                            .ToList();

                        primi.ItemsSource = filteredGroups;
                    }
                    else
                    {
                        // Deselecting the last allergen brings back the unfiltered master list.
                        primi.ItemsSource = DishesGroup;
                    }
                };

                hsFilterAllergeni.Children.Add(btn);
                filterAllergeniButtons[allergene.Name] = btn;

                colorCounter++;
            }

        }

        private void LoadFilterPiatti()
        {
            hsFilter.Children.Clear();
            filterButtons.Clear();
            selectedButton = null;

            int colorCounter = 0;
            foreach (var group in DishesGroupFilter)
            {
                bool isSelected = false;

                int cornerRadius = 25;
                // The corner radius is 25, or 15 on iOS.
                if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
                {
                    cornerRadius = 15;
                }

                var button = new Button
                {
                    Text = group.Description,
                    BackgroundColor = isSelected ? Color.FromArgb("#262626") : Colors.Transparent,
                    TextColor = isSelected ? Colors.White : Color.FromArgb("#262626"),
                    FontAttributes = isSelected ? FontAttributes.Bold : FontAttributes.None,
                    CornerRadius = cornerRadius,
                    BorderWidth = 0
                };

                if (isSelected)
                {
                    selectedButton = button;
                }

                // Moves the dark highlight from the previous button to the clicked one. It then
                // finds the group in DishesGroup whose Description equals the button text,
                // ignoring case, and scrolls the list so that group sits at the top.
                button.Clicked += async (s, e) =>
                {
                    _isManualFilterClick = true;
                    if (selectedButton != null)
                    {
                        selectedButton.BackgroundColor = Colors.Transparent;
                        selectedButton.TextColor = Color.FromArgb("#262626");
                        selectedButton.FontAttributes = FontAttributes.None;
                    }

                    var clickedButton = (Button)s;
                    clickedButton.BackgroundColor = Color.FromArgb("#262626");
                    clickedButton.TextColor = Colors.White;
                    clickedButton.FontAttributes = FontAttributes.Bold;
                    selectedButton = clickedButton;


                    var selectedGroup = DishesGroup.FirstOrDefault(g => string.Equals(g.Description, clickedButton.Text, StringComparison.OrdinalIgnoreCase));
                    if (selectedGroup != null)
                    {
                        // The scroll waits 50 ms after the highlight has changed.
                        await Task.Delay(50);
                        primi.ScrollTo(selectedGroup, position: ScrollToPosition.Start, animated: true);
                    }
                };

                hsFilter.Children.Add(button);
                filterButtons[group.Description] = button;

                colorCounter++;
            }
        }

        public async void SelectFilterByDescription(string description)
        {
            if (filterButtons.TryGetValue(description, out var button))
            {
                var previous = selectedButton;
                if (previous != null) { };
            }
        }

        private double GetScrollOffsetForButton(View button)
        {
            if (button == null || hsFilter == null)
                return 0;

            double offset = 0;

            foreach (var child in hsFilter.Children)
            {
                if (child == button)
                    break;

                offset += child.Width + hsFilter.Spacing;
            }

            return Math.Max(offset - filterScroll.Width / 2 + button.Width / 2, 0);
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The first appearance loads the menu.
            if (_isFirstTime)
            {
                _isFirstTime = false;
                StartHTTPMenu(ItemSelected);
            }
            else if (DishesGroup != null)
            {
                // Each later appearance visits every group. A group where no real dish, meaning
                // one not described "Nulla", is selected has all its dishes made addable and
                // unselected. Groups with a real selection keep their state, so a group with only
                // "Nulla" selected is cleared entirely, "Nulla" included.
                var selectedDishes = new List<string>();
                for (int i = 0; i < DishesGroup.Count; i++)
                {
                    var flag = true;
                    for (int j = 0; j < DishesGroup[i].Dishes.Count; j++)
                    {
                        if (DishesGroup[i].Dishes[j].Selected == true && DishesGroup[i].Dishes[j].piattoDesc != "Nulla")
                        {
                            flag = false;
                            break;
                        }
                    }
                    if (flag == true)
                    {
                        // Since no real dish is selected here, the else branch runs for every dish
                        // in the group.
                        for (int j = 0; j < DishesGroup[i].Dishes.Count; j++)
                        {
                            if (DishesGroup[i].Dishes[j].Selected == true && DishesGroup[i].Dishes[j].piattoDesc != "Nulla")
                            {
                                //ok non devo fare nulla
                            }
                            else
                            {
                                DishesGroup[i].Dishes[j].CanAdd = true;
                                DishesGroup[i].Dishes[j].Selected = false;
                            }
                        }
                    }

                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
