/*
 * Describes a dish as the menu replies send it, with plain properties for its data and notifying
 * properties for its state in a list. Only Selected and CanAdd raise PropertyChanged. A bound view
 * therefore updates when one of those two changes, but not when any other property is set after
 * binding.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace com.albedex.fendaria.Entities
{
    /// <summary>A dish of a menu (piatto) in its course (portata), as the menu reply gives it.</summary>
    public class ServiceDetail : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string ID { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }

        public string piattoID { get; set; }
        public string piattoDesc { get; set; }
        public string piattoImage { get; set; }
        public string piattoOrdinamento { get; set; }
        public bool piattoBooked { get; set; }
        public bool piattoCons { get; set; }
        public int positionSelected { get; set; }
        public string ImageName { get; set; }

        public bool ContainsAllergens { get; set; }
        public string Recipe { get; set; }
        public List<Allergen> Allergens { get; set; }
        public List<Composition> CompositionPerPortion { get; set; }
        public List<Composition> CompositionPer100Grams { get; set; }
        public List<Ingredient> Ingredients { get; set; }

        bool selected;
        public bool Selected
        {
            get { return selected; }
            set { selected = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Starts as true, so a new dish can be added until something sets this to false.
        /// </summary>
        bool canAdd = true;
        public bool CanAdd
        {
            get { return canAdd; }
            set { canAdd = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the Selected setter passes
        /// "Selected" without spelling it out.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
