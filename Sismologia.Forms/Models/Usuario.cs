namespace Sismologia.Forms.Models
{
    /// <summary>
    /// The signed-in user, stored as JSON by LoginService.
    /// </summary>
    public class Usuario
    {
        public string Id { get; set; }
        public string AccessToken { get; set; }
        public ProveedorIdentidad ProveedorIdentidad { get; set; }
        public string UserName { get; set; }
        public string UserProfilePicture { get; set; }
        public string SuscripcionId { get; set; }
    }

    /// <summary>
    /// The user details that the sign-in callback carries.
    /// </summary>
    public class UserInfo
    {
        public string Name { get; set; }
        public string ImageUri { get; set; }
    }

    public enum ProveedorIdentidad
    {
        Facebook,
        Google,
        Microsoft,
        Twitter,
        Apple,
        Anonimo,
        POSTAPI
    }
}
