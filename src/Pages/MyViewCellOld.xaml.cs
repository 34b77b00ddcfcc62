/*
 * Code-behind for a list cell that marks one dish in the inner `dishes` list as selected. Each tap
 * sets that dish's Selected flag, clears the flag on dishes with other piattoID values, and
 * remembers the dish in itemSelected. The highlight is then cleared so the same row can be tapped
 * again. The remove button unselects the remembered dish and forgets it.
 */
using System;
using System.Collections.Generic;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using com.albedex.fendaria.Entities;

namespace com.albedex.fendaria.Pages
{
    public partial class MyViewCellOld : ViewCell
    {
        /// <summary>
        /// Last tapped dish, kept after the list's SelectedItem is reset so btnRemove_Clicked can
        /// still act on it.
        /// </summary>
        private ServiceDetail itemSelected;

        public MyViewCellOld()
        {
            InitializeComponent();
        }



        protected override void OnAppearing()
        {
            base.OnAppearing();
            AttachEvents();
        }


        void AttachEvents()
        {

            // Removing before adding keeps the handler attached once even when OnAppearing runs
            // repeatedly.
            dishes.ItemSelected -= Dishes_ItemSelected;
            dishes.ItemSelected += Dishes_ItemSelected;
        }


        private void Dishes_SelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection != null && e.CurrentSelection.Count > 0)
            {
                itemSelected = dishes.SelectedItem as ServiceDetail;
                List<ServiceDetail> lst = dishes.ItemsSource as List<ServiceDetail>;
                ServiceDetail sel = dishes.SelectedItem as ServiceDetail;
                sel.Selected = true;

                // With piattoIDs 1, 2, 3 and dish 2 tapped, dishes 1 and 3 become unselected and
                // dish 2 stays selected.
                for (int i = 0; i < lst.Count; i++)
                {
                    if (lst[i].piattoID != sel.piattoID)
                    { lst[i].Selected = false; }


                }

            }

            dishes.SelectedItem = null;

        }


        private void btnRemove_Clicked(object sender, EventArgs e)
        {

            List<ServiceDetail> lst = dishes.ItemsSource as List<ServiceDetail>;
            var sel = itemSelected;
            if (sel == null) return;
            sel.Selected = true;

            for (int i = 0; i < lst.Count; i++)
            {
                // Every entry sharing the remembered piattoID ends unselected, including the
                // remembered dish if it is in the list.
                if (lst[i].piattoID == sel.piattoID)
                { lst[i].Selected = false; }


            }

            itemSelected = null;

        }


        private void Dishes_ItemSelected(object? sender, SelectedItemChangedEventArgs e)
        {
            if (dishes.SelectedItem != null)
            {
                itemSelected = dishes.SelectedItem as ServiceDetail;
                List<ServiceDetail> lst = dishes.ItemsSource as List<ServiceDetail>;
                ServiceDetail sel = dishes.SelectedItem as ServiceDetail;
                sel.Selected = true;

                for (int i = 0; i < lst.Count; i++)
                {
                    if (lst[i].piattoID != sel.piattoID)
                    { lst[i].Selected = false; }


                }
            }

            // Resetting raises ItemSelected again with a null item, which the check above ignores.
            dishes.SelectedItem = null;
        }

      

    }

   

}
