namespace DalsaVo.Models
{
    /// <summary>
    /// The signed-in user, kept by SessionDataStore in Preferences under these property names.
    /// </summary>
    public class Profile
    {
        public string UserId { get; set; }
        public string UserFullname { get; set; }
        public string UserNoKP { get; set; }
        public string UserNoTel { get; set; }
        public string UserEmail { get; set; }
        public string UserRole { get; set; }
        public string UserRepCode { get; set; }
        public string UserStatusCode { get; set; }
    }
}
