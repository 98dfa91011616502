namespace Sismologia.Forms.Models
{
    public enum TipoBilling
    {
        Durable,
        Suscripcion
    }

    public enum TipoEstado
    {
        Comprado,
        Pendiente,
        Cancelado
    }

    public enum PurchaseType
    {
        RemoveAds
    }

    /// <summary>
    /// A purchase as the store reports it.
    /// </summary>
    public class Compra
    {
        public string ProductId { get; set; }
        public TipoEstado State { get; set; }
        public string Token { get; set; }
    }

    /// <summary>
    /// A store product; LocalizedPrice is the price in the user's currency.
    /// </summary>
    public class Producto
    {
        public string ProductId { get; set; }
        public string LocalizedPrice { get; set; }
    }
}
