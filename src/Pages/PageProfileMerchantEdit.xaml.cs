/*
 * Shows a merchant profile in twelve entries and saves edits through an HTTP client. The
 * constructor wires the buttons and keeps the MerchantItem, and each time the page appears
 * UpdateUI copies that item into the entries. On save the entries are checked, written back into
 * the same item, and copied onto a new client. Its completion or error event decides whether the
 * page closes or shows an alert.
 */
namespace com.albedex.fendaria.Pages;

using System;
using Microsoft.Maui.Controls;
using com.albedex.fendaria.HTTP;
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.Logs.Entities;
using com.albedex.fendaria.Logs;

public partial class PageProfileMerchantEdit : ContentPage
{
    /// <summary>
    /// Set once in the constructor. UpdateUI reads it and btnSave_Clicked writes and reads it; while
    /// it is null (the profile had not loaded) Save reports the form as incomplete.
    /// </summary>
    MerchantItem pMerchantItem;

    public PageProfileMerchantEdit(MerchantItem MerchantItem)
	{
		InitializeComponent();
        AttachEvents();

        pMerchantItem = MerchantItem;
    }

    void UpdateUI()
    {
        // Entries may only be changed on the main thread; each run overwrites whatever the entries
        // currently hold with the item's values.
        Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
        {
            // With a null item the entries keep their empty state, so Save then reports the form
            // as incomplete.
            if (pMerchantItem != null)
            {
                Title = "Profilo";
                lblNominativo.Text = pMerchantItem.Nominativo;
                lblRagSociale.Text = pMerchantItem.RagSociale;
                lblPIVA.Text = pMerchantItem.PartitaIVA;
                lblCF.Text = pMerchantItem.CodiceFiscale;
                lblSedeIndirizzo.Text = pMerchantItem.SedeLegaleIndirizzo;
                lblSedeCitta.Text = pMerchantItem.SedeLegaleCitta;
                lblSedeProv.Text = pMerchantItem.SedeLegaleProv;
                lblSedeCAP.Text = pMerchantItem.SedeLegaleCAP;
                lblFattIndirizzo.Text = pMerchantItem.FatturazioneIndirizzo;
                lblFattCitta.Text = pMerchantItem.FatturazioneCitta;
                lblFattProv.Text = pMerchantItem.FatturazioneProv;
                lblFattCAP.Text = pMerchantItem.FatturazioneCAP;
            }
        });
    }

    /// <summary>
    /// Called once from the constructor; a second call would add duplicate subscriptions and run
    /// each handler twice per click.
    /// </summary>
    public void AttachEvents()
    {
        btnSave.Clicked += btnSave_Clicked;
        btnBack.Clicked += BtnBack_Clicked;
    }

    /// <summary>
    /// Leaves without saving: entry edits are dropped and the item keeps its old values.
    /// </summary>
    void BtnBack_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PageProfileMerchantEdit", "BtnBack_Clicked", UserEventType.user_action);

        Navigation.PopAsync();
    }

    private async void btnSave_Clicked(object sender, EventArgs e)
    {
        HonestlyticsManager.RegisterEvent("PageProfileMerchantEdit", "btnSave_Clicked", UserEventType.user_action);

        // IsNullOrEmpty rejects only null or "", so a field of spaces such as "  " passes. The
        // check runs before any write, so a rejected form leaves the item unchanged.
        if (pMerchantItem == null ||
            string.IsNullOrEmpty(lblNominativo.Text) ||
            string.IsNullOrEmpty(lblRagSociale.Text) ||
            string.IsNullOrEmpty(lblPIVA.Text) ||
            string.IsNullOrEmpty(lblCF.Text) ||
            string.IsNullOrEmpty(lblSedeIndirizzo.Text) ||
            string.IsNullOrEmpty(lblSedeCitta.Text) ||
            string.IsNullOrEmpty(lblSedeProv.Text) ||
            string.IsNullOrEmpty(lblSedeCAP.Text) ||
            string.IsNullOrEmpty(lblFattIndirizzo.Text) ||
            string.IsNullOrEmpty(lblFattCitta.Text) ||
            string.IsNullOrEmpty(lblFattProv.Text) ||
            string.IsNullOrEmpty(lblFattCAP.Text))
        {
            await DisplayAlert("Informazioni incomplete", "Compilare tutti i campi della maschera", "Ok");
            return;
        }

        // The item is changed before the request, so it keeps the edited values even if the server
        // save fails.
        pMerchantItem.Nominativo = lblNominativo.Text;
        pMerchantItem.RagSociale = lblRagSociale.Text;
        pMerchantItem.PartitaIVA = lblPIVA.Text;
        pMerchantItem.CodiceFiscale = lblCF.Text;
        pMerchantItem.SedeLegaleIndirizzo = lblSedeIndirizzo.Text;
        pMerchantItem.SedeLegaleCitta = lblSedeCitta.Text;
        pMerchantItem.SedeLegaleProv = lblSedeProv.Text;
        pMerchantItem.SedeLegaleCAP = lblSedeCAP.Text;
        pMerchantItem.FatturazioneIndirizzo = lblFattIndirizzo.Text;
        pMerchantItem.FatturazioneCitta = lblFattCitta.Text;
        pMerchantItem.FatturazioneProv = lblFattProv.Text;
        pMerchantItem.FatturazioneCAP = lblFattCAP.Text;

        // A new client is built per click and Execute is not awaited, so the outcome arrives only
        // through OnComplete or OnError. Save stays disabled until then, so a second tap sends nothing.
        btnSave.IsEnabled = false;
        HTTPGetProfileEsercenteSave httpClt = new HTTPGetProfileEsercenteSave();
        httpClt.OnComplete += HTTPGetProfileEsercenteSave_OnComplete;
        httpClt.OnError += HTTPGetProfileEsercenteSave_OnError;
        // ID and EMail cannot be edited here and are sent as the item already held them.
        httpClt.Id = pMerchantItem.ID;
        httpClt.Email = pMerchantItem.EMail;
        httpClt.Nominativo = pMerchantItem.Nominativo;
        httpClt.RagioneSociale = pMerchantItem.RagSociale;
        httpClt.PartitaIva = pMerchantItem.PartitaIVA;
        httpClt.CodiceFiscale = pMerchantItem.CodiceFiscale;
        httpClt.IndirizzoSedeLegale = pMerchantItem.SedeLegaleIndirizzo;
        httpClt.CittaSedeLegale = pMerchantItem.SedeLegaleCitta;
        httpClt.ProvinciaSedeLegale = pMerchantItem.SedeLegaleProv;
        httpClt.CapSedeLegale = pMerchantItem.SedeLegaleCAP;
        httpClt.IndirizzoFatturazione = pMerchantItem.FatturazioneIndirizzo;
        httpClt.CittaFatturazione = pMerchantItem.FatturazioneCitta;
        httpClt.ProvinciaFatturazione = pMerchantItem.FatturazioneProv;
        httpClt.CapFatturazione = pMerchantItem.FatturazioneCAP;
        httpClt.Execute();
    }

    /// <summary>
    /// The page stays open, so the user can correct the fields and retry.
    /// </summary>
    private void HTTPGetProfileEsercenteSave_OnError(object? sender, EventArgs e)
    {
        btnSave.IsEnabled = true;
        DisplayAlert("Salvataggio", "Non è stato possibile salvare i dati.", "Ok");
    }

    private void HTTPGetProfileEsercenteSave_OnComplete(object? sender, EventArgs e)
    {
        // A reply whose result is not 0 (Result false) is a save the server refused.
        if (((HTTPGetProfileEsercenteSave)sender).Result == false)
        {
            HTTPGetProfileEsercenteSave_OnError(sender, e);
            return;
        }
        Navigation.PopAsync();
    }

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        OnDisappearing();
    }

    /// <summary>
    /// Calls OnAppearing here too, so UpdateUI may run more than once per visit, and each run
    /// reloads the entries from the item.
    /// </summary>
    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        OnAppearing();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        UpdateUI();
    }
}
