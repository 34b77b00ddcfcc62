using System.Runtime.CompilerServices;
using com.albedex.fendaria.Entities;

namespace com.albedex.fendaria.Pages;

public partial class MyViewCell : ViewCell
{
    ServiceDetail itemSelected = null;
    bool isNavigating = false;

    public MyViewCell()
    {
        InitializeComponent();
        
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        AttachEvents(); // Riaggancia ogni volta
    }

    private void AttachEvents()
    {
        dishes.ItemSelected -= Dishes_ItemSelected;
        dishes.ItemSelected += Dishes_ItemSelected;
    }


    private void btnRemove_Clicked(object sender, EventArgs e)
    {
        // 1) Verifica che il sender sia un ImageButton
        if (sender is not ImageButton imageButton)
            return;

        // 2) Ottiene il piatto dal BindingContext
        if (imageButton.BindingContext is not ServiceDetail piattoSelezionato)
            return;

        // 3) Ottiene la lista di piatti dalla ListView
        if (this.dishes.ItemsSource is not List<ServiceDetail> lista)
            return;

        // 4) Deseleziona il piatto corrente
        piattoSelezionato.Selected = false;

        // 5) Riabilita l'aggiunta su tutti i piatti
        for (int i = 0; i < lista.Count; i++)
        {
           lista[i].CanAdd = true;
        }


        this.itemSelected = null;

        // 8) Forza refresh della ListView
        this.dishes.ItemsSource = null;
        this.dishes.ItemsSource = lista;

    }

    private async void Dishes_ItemSelected(object? sender, SelectedItemChangedEventArgs e)
    {
        // Evita navigazioni multiple
        if (isNavigating || dishes.SelectedItem is null)
            return;

        isNavigating = true;

        try
        {
            this.itemSelected = (ServiceDetail)dishes.SelectedItem;

            // Libera la selezione per evitare effetti collaterali
            dishes.SelectedItem = null;

            // Trova la pagina contenitore
            var parentPage = GetParentPage(this);

            if (parentPage != null)
            {
                DishDetailsPage.DishSelected = this.itemSelected;
                await parentPage.Navigation.PushAsync(new DishDetailsPage());
            }
        }
        finally
        {
            dishes.SelectedItem = null;
            isNavigating = false;
        }
    }

    // Funzione helper per ottenere la pagina contenitore
    private Page? GetParentPage(Element element)
    {
        while (element != null && element is not Page)
        {
            element = element.Parent;
        }
        return element as Page;
    }

    private void btnAdd_Clicked(object sender, EventArgs e)
    {
        // 1) Verifica che il sender sia un ImageButton
        if (sender is not ImageButton imageButton)
            return;

        // 2) Ottiene il piatto dal BindingContext
        if (imageButton.BindingContext is not ServiceDetail piattoSelezionato)
            return;

        // 3) Ottiene la lista di piatti dalla ListView
        if (this.dishes.ItemsSource is not List<ServiceDetail> lista)
            return;

        // 4) Seleziona il piatto corrente
        piattoSelezionato.Selected = true;

        // 5) Deseleziona gli altri piatti e disabilita l'aggiunta su tutti
        for (int i = 0; i < lista.Count; i++)
        {

            if (lista[i].piattoID != piattoSelezionato.piattoID)
            {
                lista[i].Selected = false;
            }

           lista[i].CanAdd = false;
        }


      
    }
}
