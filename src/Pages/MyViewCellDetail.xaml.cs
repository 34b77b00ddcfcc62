/*
 * A list cell that hosts an inner list named dishes and handles two actions on it. Picking an item
 * clears the selection, finds the enclosing page by walking up the Parent chain, and pushes a
 * DishDetailsPage that reads the picked item from DishSelected. Pressing a row's remove button
 * drops that item from the backing list and sets CanAdd on every item left. It then rebinds the
 * list and asks the enclosing page to refresh its grouped dishes.
 */
using com.albedex.fendaria.Entities;
using Microsoft.Maui.Controls;

namespace com.albedex.fendaria.Pages
{
    public partial class MyViewCellDetail : ViewCell
    {
        private ServiceDetail? itemSelected;
        /// <summary>
        /// Blocks re-entry while the push is awaited, because clearing SelectedItem raises
        /// ItemSelected again.
        /// </summary>
        private bool isNavigating;
        public MyViewCellDetail()
        {
            InitializeComponent();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            AttachEvents();
        }

        private void AttachEvents()
        {
            // Unsubscribing first keeps a single handler attached when OnAppearing runs more than
            // once.
            dishes.ItemSelected -= Dishes_ItemSelected;
            dishes.ItemSelected += Dishes_ItemSelected;
        }

        private async void Dishes_ItemSelected(object? sender, SelectedItemChangedEventArgs e)
        {
            if (isNavigating || dishes.SelectedItem == null)
                return;

            isNavigating = true;

            try
            {
                itemSelected = (ServiceDetail)dishes.SelectedItem;

                // Clearing raises ItemSelected with a null item, which the guard above ignores.
                // The same item can then be picked again.
                dishes.SelectedItem = null;

                var parent = GetParentPage(this);

                if (parent != null)
                {
                    // DishSelected is set on the page type before the page is constructed, so the
                    // new page can read it.
                    DishDetailsPage.DishSelected = itemSelected;
                    await parent.Navigation.PushAsync(new DishDetailsPage());
                }
            }
            finally
            {
                // safe low-level reset
                dishes.SelectedItem = null;
                isNavigating = false;
            }
        }

        private void btnRemove_Clicked(object sender, EventArgs e)
        {
            if (sender is not ImageButton btn)
                return;

            if (btn.BindingContext is not ServiceDetail item)
                return;

            if (dishes.ItemsSource is not List<ServiceDetail> list)
                return;

            item.Selected = false;
            list.Remove(item);

            // Once an item is removed, every remaining item is allowed to be added again.
            for (int i = 0; i < list.Count; i++)
            {
                list[i].CanAdd = true;
            }
                
            itemSelected = null;

            // optional reset for safety (force binding refresh)
            dishes.ItemsSource = null;
            dishes.ItemsSource = list;

            ((PageDishesDayLunchNewBasket)GetParentPage(this)!).RefreshGroupedDishes();
        }

        private Page? GetParentPage(Element element)
        {
            // Returns the nearest ancestor Page, or null if the cell is not yet inside a page.
            while (element != null)
            {
                if (element is Page page)
                    return page;

                element = element.Parent;
            }
            return null;
        }
    }
}
