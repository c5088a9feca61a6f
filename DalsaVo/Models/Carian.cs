/*
 * A plain property bag with no logic: every value, JumlahCaj and JumlahCajRM included, is kept as
 * a string, so parsing and formatting belong to the code that fills or shows it, and an unset
 * property stays null.
 */
namespace DalsaVo.Models
{
    /// <summary>
    /// One title search order as the history pages list it.
    /// </summary>
    public class Carian
    {
        public string IdPesanan { get; set; }
        public string NoPermohonan { get; set; }
        public string Transid { get; set; }
        public string Jenis { get; set; }
        public string JumlahCaj { get; set; }
        public string TarikhMohon { get; set; }
        public string TarikhSerah { get; set; }
        public string StatusMohon { get; set; }
        public string Cawangan { get; set; }
        public string Penyampai { get; set; }
        public string HpPenyampai { get; set; }
        public string Nama { get; set; }
        public string NoId { get; set; }
        public string Alamat1 { get; set; }
        public string Alamat2 { get; set; }
        public string Alamat3 { get; set; }
        public string Poskod { get; set; }
        public string Negeri { get; set; }
        public string JumlahCajRM { get; set; }
    }
}
