/*
 * Plain data holder for one card's title, color, image name and description, with no behaviour.
 */
namespace Sismologia.Forms.ViewModels
{
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class CardItem
    {
        public string Title { get; set; }
        public Color Color { get; set; }
        public string Imagen { get; set; }
        public string Description { get; set; }
    }
}
