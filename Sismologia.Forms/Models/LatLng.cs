/*
 * Plain latitude and longitude pair; TembloresModel builds one from a location fix and saves it as
 * the last known position.
 */
namespace Sismologia.Forms.Models
{
    public class LatLng
    {
        public LatLng(double lat, double lng)
        {
            this.lat = lat;
            this.lng = lng;
        }

        public double lat { get; set; }
        public double lng { get; set; }
    }
}
