using System.Collections.Generic;
using Microsoft.Maui.Graphics;

namespace com.albedex.fendaria.Entities
{
    /// <summary>A shift of a service, with its seats on each supply point (from the supply points' reply).</summary>
    public class Turni
    {
        public int Id { get; set; }
        public string Descrizione { get; set; }
        public List<TurnoSupplyPoint> SupplyPoints { get; set; } = new List<TurnoSupplyPoint>();

        /// <summary>The seats of this shift on the supply point the user picked.</summary>
        public TurnoSupplyPoint SelectedSupplyPoint { get; set; }

        bool Full => SelectedSupplyPoint != null && SelectedSupplyPoint.PostiPrenotati >= SelectedSupplyPoint.Capacita;
        public string StatoText => Full ? "Completo" : "Disponibile";
        public Color StatoColor => Full ? Colors.IndianRed : Color.FromArgb("#30784C");
    }

    public class TurnoSupplyPoint
    {
        public int SupplyPointId { get; set; }
        public int PostiPrenotati { get; set; }
        public int Capacita { get; set; }
    }
}
