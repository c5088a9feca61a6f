/*
 * A property bag with no logic: every property but IsPaid and IsUnpaid is a string, so any parsing
 * or formatting happens in the code that fills or shows it.
 */
namespace DalsaVo.Models
{
    /// <summary>
    /// One quit-rent account as the bills pages show it.
    /// </summary>
    public class Cukai
    {
        public string NoAkaun { get; set; }
        public string NamaAkaun { get; set; }
        public string StatusAkaun { get; set; }
        public string PerihalStatusAkaun { get; set; }
        public string NoPgnhm { get; set; }
        public string Nama { get; set; }
        public string NoKP { get; set; }
        public string Email { get; set; }
        public string JumlahCukai { get; set; }
        public string TahunSemasa { get; set; }
        public string FlagBayar { get; set; }
        public string JumlahBayar { get; set; }
        public string TarikhBayar { get; set; }
        public string NoResit { get; set; }
        public string TransId { get; set; }
        public string PaymentStatus { get; set; }
        public string PaymentColor { get; set; }
        public string JumlahCukaiRM { get; set; }
        public string JumlahBayarRM { get; set; }
        /// <summary>
        /// IsPaid and IsUnpaid are set independently and nothing here keeps them opposite, so both
        /// can be false (their default) or both true.
        /// </summary>
        public bool IsPaid { get; set; }
        public bool IsUnpaid { get; set; }
    }
}
