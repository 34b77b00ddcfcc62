/*
 * Shows the merchant's profile, reloading it from the server every time the page appears. A new
 * HTTP client is started on each appearance, and its completion handler stores the result in
 * pMerchantItem. UpdateUI then copies the fields into the labels on the main thread. Both buttons
 * log an analytics event before navigating, and the edit screen receives the cached pMerchantItem.
 */
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.HTTP;
using com.albedex.fendaria.Logs;
using com.albedex.fendaria.Logs.Entities;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace com.albedex.fendaria.Pages
{
    public partial class PageProfileMerchant : ContentPage
    {
        /// <summary>
        /// Null until the first load completes, and overwritten by every later load.
        /// </summary>
        private MerchantItem pMerchantItem;

        public PageProfileMerchant()

        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates btnEdit and btnBack; otherwise the
            // subscriptions would hit null.
            AttachEvents();
        }
        private void LoadMerchatProfile()
        {
            HTTPGetProfileEsercente pGetProfileEsercente = new HTTPGetProfileEsercente();
            // Handlers are attached before Execute so that a result raised during Execute still
            // reaches them.
            pGetProfileEsercente.OnError += HTTPGetProfileEsercente_OnError;
            pGetProfileEsercente.OnComplete += HTTPGetProfileEsercente_OnComplete;
            pGetProfileEsercente.Execute();
        }

        private void HTTPGetProfileEsercente_OnError(object sender, EventArgs e)
        {
            // pMerchantItem and the labels are left as they were, so any earlier data stays on
            // screen.
            DisplayAlert("Errore caricamento", "Non sono riuscito a caricare le informazioni richieste", "OK");
        }

        private void HTTPGetProfileEsercente_OnComplete(object sender, EventArgs e)
        {
            // The cast relies on the client raising the event with itself as sender; any other
            // sender throws InvalidCastException.
            HTTPGetProfileEsercente httpClient = (HTTPGetProfileEsercente)sender;
            pMerchantItem = httpClient.Result;

            UpdateUI();
        }

        /// <summary>
        /// Marshals to the main thread because the completion event may arrive on another thread. A
        /// null result leaves every label and the Title unchanged.
        /// </summary>
        private void UpdateUI()
        {
            // Update UI with merchant data
            MainThread.BeginInvokeOnMainThread(() =>
            {
                //Dati principali
                if (pMerchantItem != null)
                {
                    this.Title = "Profilo";
                    txtNominativo.Text = pMerchantItem.Nominativo;
                    txtRagSociale.Text = pMerchantItem.RagSociale;
                    txtPIVA.Text = pMerchantItem.PartitaIVA;
                    txtCF.Text = pMerchantItem.CodiceFiscale;

                    //Sede legale
                    txtSedeIndirizzo.Text = pMerchantItem.SedeLegaleIndirizzo;
                    txtSedeCitta.Text = pMerchantItem.SedeLegaleCitta;
                    txtSedeProv.Text = pMerchantItem.SedeLegaleProv;
                    txtSedeCAP.Text = pMerchantItem.SedeLegaleCAP;

                    //Indirizzo Fatturazione
                    txtFattIndirizzo.Text = pMerchantItem.FatturazioneIndirizzo;
                    txtFattCitta.Text = pMerchantItem.FatturazioneCitta;
                    txtFattProv.Text = pMerchantItem.FatturazioneProv;
                    txtFattCAP.Text = pMerchantItem.FatturazioneCAP;



                }
            });
        }
        public void AttachEvents()
        {
            btnEdit.Clicked += btnEdit_Clicked;
            btnBack.Clicked += BtnBack_Clicked;
        }

        private void BtnBack_Clicked(object? sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(
                idView: "PageProfileMerchant",
                idObject: "BtnBack_Clicked",
                eventType: UserEventType.user_action);

            Navigation.PopAsync();
        }
        private void btnEdit_Clicked(object? sender, EventArgs e)
        {
            HonestlyticsManager.RegisterEvent(
                idView: "PageProfileMerchant",
                idObject: "btnEdit_Clicked",
                eventType: UserEventType.user_action);

            // Passes whatever pMerchantItem holds right now, which is null if the edit button is
            // tapped before the first load finishes.
            App.NavigationPage.Navigation.PushAsync(new PageProfileMerchantEdit(pMerchantItem));
        }

        protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
        {
            OnDisappearing();
        }

        protected override void OnNavigatedTo(NavigatedToEventArgs args)
        {
            OnAppearing();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reloading on each appearance means that returning from the edit screen shows the
            // data fresh from the server.
            LoadMerchatProfile();
        }


    }
}
