using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Sismologia.Forms.Models
{
    /// <summary>
    /// A quake as the screens show it. A row with an empty Id stands for an ad.
    /// </summary>
    public class Temblor
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public DateTime Updated { get; set; }
        public LatLng Location { get; set; }
        public float Profundidad { get; set; }
        public int Grado { get; set; }
        public float Magnitud { get; set; }
        public Uri Web { get; set; }
        public int CantidadComentarios { get; set; }
        public ObservableCollection<Comentario> Comentarios { get; set; }

        /// <summary>
        /// Colour of the magnitude circle, from green for small quakes to dark red from 7 up.
        /// </summary>
        public Color TextColor => ColorPorMagnitud(Magnitud);

        public static Color ColorPorMagnitud(double magnitud)
        {
            if (magnitud < 3) return Color.FromHex("#4CAF50");
            if (magnitud < 4) return Color.FromHex("#FFC107");
            if (magnitud < 5) return Color.FromHex("#FF9800");
            if (magnitud < 6) return Color.FromHex("#FF7211");
            if (magnitud < 7) return Color.FromHex("#F44336");
            return Color.FromHex("#B71C1C");
        }

        public override string ToString() => $"{Id} {Title}";
    }
}
