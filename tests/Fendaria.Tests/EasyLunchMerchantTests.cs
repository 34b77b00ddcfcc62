/*
 * Covers the EasyLunch merchant pages: editing the profile, applying a ticket from a scanned
 * badge, and the orders archive with its filters. Each test logs esercente1 in through
 * LoginMerchant, then drives pages with commands such as pick, scan and open. It reads results
 * from the returned screen text, written as control name, colon, value. Server State holds the
 * expected data and is also edited to make calls fail: a test nulls the account's Merchant or
 * clears Tokens, then checks the page's alert and that phone.Errors stays empty.
 */
using com.albedex.fendaria.Pages;
using PhoneHost;

namespace Fendaria.Tests
{
    /// <summary>EASY_LUNCH merchant jobs (E4 profile, E5 badge scan, E6 orders archive) through App on the host.</summary>
    public class EasyLunchMerchantTests
    {
        /// <summary>
        /// LoginMerchant reuses the account helpers and returns only once PageHome is current.
        /// </summary>
        static Phone LoginMerchant(StubServer.ServerHost server)
        {
            var phone = EasyLunchAccountTests.StartLoggedOut(server);
            EasyLunchAccountTests.Login(phone, "esercente1");
            phone.WaitUntil(() => phone.CurrentPage is PageHome);
            return phone;
        }

        /// <summary>
        /// Euro builds the amount as the archive shows it, with grouping, two decimals and a
        /// trailing euro sign, using the current culture's separators. For example, 19.29 becomes
        /// 19,29 € where the decimal separator is a comma.
        /// </summary>
        static string Euro(double value) => value.ToString("#,##0.00") + " €";

        /// <summary>
        /// Emptying a required field gives the incomplete alert. Saving while the server has no
        /// Merchant keeps PageProfileMerchantEdit with a Salvataggio alert. Saving again with
        /// Merchant restored returns to PageProfileMerchant and stores the new values.
        /// </summary>
        [Fact]
        public async Task E4_ProfileIsShownEditedAndSaved()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using var phone = LoginMerchant(server);
            phone.Do("menu");
            phone.Do("pick lstMenu 0");
            phone.WaitFor("txtRagSociale: \"Bar Centrale srl\"");

            phone.Do("tap btnEdit");
            phone.WaitFor("lblRagSociale: entry \"Bar Centrale srl\"");
            // The type command with nothing after the name clears lblCF.
            phone.Do("type lblCF ");
            Assert.Contains("alert \"Informazioni incomplete\"", phone.Do("tap btnSave"));
            phone.Do("ok");
            phone.Do("type lblCF BNCGNI70A01F205Y");
            phone.Do("type lblRagSociale Bar Nuovo srl");
            var profile = server.State.Nodes[0].Accounts.Single(a => a.Username == "esercente1");
            var merchant = profile.Merchant;
            profile.Merchant = null; // the server refuses the save: the page says so and stays
            Assert.Contains("alert \"Salvataggio\"", phone.Do("tap btnSave"));
            phone.Do("ok");
            Assert.IsType<PageProfileMerchantEdit>(phone.CurrentPage);
            profile.Merchant = merchant;
            phone.Do("tap btnSave");

            phone.WaitFor("txtRagSociale: \"Bar Nuovo srl\"");
            Assert.IsType<PageProfileMerchant>(phone.CurrentPage);
            var saved = server.State.Nodes[0].Accounts.Single(a => a.Username == "esercente1").Merchant;
            // The test never types CapFatturazione, so its saved value must come through unchanged
            // from the loaded profile.
            Assert.Equal(("Bar Nuovo srl", "BNCGNI70A01F205Y", "20121"), (saved.RagioneSociale, saved.CodiceFiscale, saved.CapFatturazione));

            // no profile came back: Save with every field filled reports the form incomplete
            profile.Merchant = null;
            phone.Do("back");
            phone.Do("menu");
            phone.Do("pick lstMenu 0");
            phone.Do("tap btnEdit");
            // All twelve fields get X before Save, so the incomplete alert cannot come from an
            // empty entry. Errors must stay empty, so the missing profile is handled without an
            // exception.
            foreach (var field in new[] { "lblNominativo", "lblRagSociale", "lblPIVA", "lblCF", "lblSedeIndirizzo", "lblSedeCitta",
                "lblSedeProv", "lblSedeCAP", "lblFattIndirizzo", "lblFattCitta", "lblFattProv", "lblFattCAP" })
                phone.Do($"type {field} X");
            Assert.Contains("alert \"Informazioni incomplete\"", phone.Do("tap btnSave"));
            Assert.Empty(phone.Errors);
        }

        /// <summary>
        /// Scanning VB-1001 shows the owner and two tickets, and picking ticket 0 applies it. The
        /// server must lower the first ticket's Qty from 5 to 4 and add a 7 order for supply point
        /// 1 dated within the last minute.
        /// </summary>
        [Fact]
        public async Task E5_ScannedBadgeShowsOwnerAndTicketsAndAppliesOne()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using var phone = LoginMerchant(server);
            phone.Do("open PageQRCodeReader");

            phone.Do("scan cameraBarcodeReaderView VB-1001");
            var screen = phone.WaitFor("lblFullName: \"Paolo Neri\"");
            Assert.Contains("lstTickets: list (2)", screen);
            Assert.Contains("Buono pasto 7,00 €", screen);
            var node = server.State.Nodes[0];
            Assert.Equal(5, node.Accounts.Single(a => a.Username == "dipendente1").Tickets[0].Qty);

            phone.Do("pick lstTickets 0");
            // The alert is awaited because applying the ticket changes server State before the
            // page confirms.
            phone.WaitUntil(() => phone.PendingAlert != null);
            Assert.Equal("Buono applicato: Buono pasto 7,00 €", phone.PendingAlert.Message);
            Assert.Equal(4, node.Accounts.Single(a => a.Username == "dipendente1").Tickets[0].Qty);
            Assert.Contains(node.Orders, o => o.Username == "dipendente1" && o.SupplyPointId == 1 && o.Value == 7 && o.Date > DateTime.Now.AddMinutes(-1));
            phone.Do("ok");

            // an unknown badge: the server's description, and the camera reads the next one
            phone.Do("scan cameraBarcodeReaderView VB-9999");
            phone.WaitUntil(() => phone.PendingAlert != null);
            Assert.Equal("Badge non riconosciuto o non attivo", phone.PendingAlert.Message);
            phone.Do("ok");
            // With lblFullName absent, the unknown badge leaves no earlier owner on screen.
            Assert.DoesNotContain("lblFullName", phone.Do("screen"));
            phone.Do("scan cameraBarcodeReaderView VB-1001");
            phone.WaitFor("lblFullName: \"Paolo Neri\"");
        }

        /// <summary>
        /// Counts and totals are checked after each filter change: 2 orders for 12.29 today at the
        /// own point, and 3 across both points for 19.29, that is 12.29 plus the one 7.00 order at
        /// the other point. There are 4 from yesterday onward and 5 with no date limit.
        /// </summary>
        [Fact]
        public async Task E6_OrdersArchiveFiltersCountsAndTotals()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using var phone = LoginMerchant(server);
            phone.Do("menu");
            phone.Do("pick lstMenu 2");

            // today's orders of the merchant's own supply point (Bar Centrale)
            var screen = phone.WaitFor("lblCounts: \"2\"");
            Assert.Contains("btnFilterDate: button \"Oggi\"", screen);
            Assert.Contains($"lblTotals: \"{Euro(12.29)}\"", screen);

            // supply point filter: the configured points; one of them, then reset (all of them)
            Assert.Contains("lvSupplyPoins: list (2)", phone.Do("tap btnFilterSupplyPoints"));
            // Row 1 of the picker is Trattoria Da Gino, leaving one order. btnSetNullAndClose then
            // removes the point filter again.
            phone.Do("pick lvSupplyPoins 1");
            screen = phone.WaitFor("btnFilterSupplyPoints: button \"Trattoria Da Gino\"");
            Assert.Contains("lblCounts: \"1\"", screen);
            phone.Do("tap btnFilterSupplyPoints");
            phone.Do("tap btnSetNullAndClose");
            screen = phone.WaitFor("lblCounts: \"3\"");
            Assert.Contains($"lblTotals: \"{Euro(19.29)}\"", screen);

            // "Dettaglio buoni": the orders summed per value (the 7,00 ones: 1 + 2 pieces)
            screen = phone.Do("tap btnCalculatedTotals");
            Assert.Contains("lvOrdersCT: list (2)", screen);
            Assert.Contains($"BUONO | {Euro(7)} | x 3", screen);
            Assert.Contains($"BUONO | {Euro(5.29)} | x 1", screen);
            // btnAllOrder returns from the per-value summary to the order list before the state
            // filter is used.
            phone.Do("tap btnAllOrder");

            // state filter: one state, then TUTTI clears it
            Assert.Contains("lstStates 0: TUTTI", phone.Do("tap btnState"));
            phone.Do("pick lstStates 1");
            screen = phone.WaitFor("lblCounts: \"1\"");
            Assert.Contains("btnState: button \"Rifiutato\"", screen);
            phone.Do("tap btnState");
            phone.Do("pick lstStates 0");
            phone.WaitFor("lblCounts: \"3\"");
            Assert.Contains("btnState: button \"Stato\"", phone.Do("screen"));

            // date filter: apply a range, close leaves it, clear shows every date
            phone.Do("tap btnFilterDate");
            // Only the start date is set, to yesterday in yyyy-MM-dd form. btnClose keeps the
            // applied range at 4, while btnSetNullAndClose clears it to 5.
            phone.Do("type dtFrom " + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
            phone.Do("tap btnApply");
            phone.WaitFor("lblCounts: \"4\"");
            phone.Do("tap btnFilterDate");
            phone.Do("tap btnClose");
            Assert.Contains("lblCounts: \"4\"", phone.Do("screen"));
            phone.Do("tap btnFilterDate");
            phone.Do("tap btnSetNullAndClose");
            screen = phone.WaitFor("lblCounts: \"5\"");
            Assert.Contains("btnFilterDate: button \"<tutte le date>\"", screen);

            // a first load that fails: the mode buttons still show the empty archive
            phone.Do("back");
            // Clearing every server token makes the reopened archive's load fail. The loop
            // dismisses however many alerts that produces, and the calculated-totals mode must
            // still open showing 0.
            server.State.Tokens.Clear();
            phone.Do("menu");
            phone.Do("pick lstMenu 2");
            phone.WaitUntil(() => phone.PendingAlert != null);
            while (phone.PendingAlert != null) phone.Do("ok");
            Assert.Contains("lblCountsCT: \"0\"", phone.Do("tap btnCalculatedTotals"));
            Assert.Empty(phone.Errors);
        }
    }
}
