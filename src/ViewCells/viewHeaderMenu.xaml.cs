/*
 * Header bar with back and info images and a title label. The constructor attaches tap
 * recognizers, so tapping back pops the current navigation page and tapping info raises
 * InfoClicked. Title reads and writes the label text directly.
 */
using System;
using Microsoft.Maui.Controls;

namespace com.albedex.fendaria.ViewCells
{
    public partial class viewHeaderMenu : ContentView
    {
        private Element pParentPage = null;
        public event EventHandler InfoClicked;

        /// <summary>
        /// Kept as fields and added to the images once, in AttachEvents.
        /// </summary>
        TapGestureRecognizer imgBack_tap = new TapGestureRecognizer();
        TapGestureRecognizer imgInfo_tap = new TapGestureRecognizer();

        public viewHeaderMenu()
        {
            InitializeComponent();
            AttachEvents();

        }

        private void AttachEvents()
        {
            imgBack.GestureRecognizers.Add(imgBack_tap);
            imgBack_tap.Tapped += btnBack_Clicked;

            imgInfo.GestureRecognizers.Add(imgInfo_tap);
            imgInfo_tap.Tapped += btnInfo_Clicked;
        }

        void btnBack_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        void btnInfo_Clicked(object sender, EventArgs e)
        {

            // Checked because the event is null when no handler has subscribed.
            if (InfoClicked != null)
                InfoClicked(this, EventArgs.Empty);
        }


        /// <summary>
        /// Stores nothing itself; the value lives only in lblTitle.
        /// </summary>
        public string Title
        {
            set
            {
                lblTitle.Text = value;
            }

            get
            {
                return lblTitle.Text;
            }
        }

        
    }
}
