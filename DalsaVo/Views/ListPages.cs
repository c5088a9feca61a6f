/*
 * Concrete pickers over ListPage, each passing a title, the preference key its choice is stored
 * under, a loader and the matching search. The pejabat, urusan and peguam pages take a category
 * number and rep code, which their loader lambdas capture and ListService.CategoryUrl turns into
 * an address on every appearance. MukimListPage takes none and reads its district from
 * SelectedDaerah, so it depends on an earlier DaerahListPage choice.
 */
using DalsaVo.Services;

namespace DalsaVo.Views
{
    public class PejabatListPage : ListPage
    {
        /// <summary>
        /// The official-search categories of the office list, as DaerahListService numbers them.
        /// </summary>
        public enum PejabatType { SemuaPejabat = 4, UlasanPejabat = 5 }

        /// <summary>
        /// For example, category 3 with rep code "R1" loads BaseUrlNode + UrlUtilPejabat +
        /// "private-search/rep/R1"; any number other than 2 to 5 falls back to the submission list.
        /// </summary>
        public PejabatListPage(int dataCategory, string repCode)
            : base("Pejabat", "SelectedPejabat", () => PejabatListService.RefreshDataAsync(dataCategory, repCode), PejabatListService.GetSearchResults) { }

        /// <summary>
        /// The enum values are the category numbers: SemuaPejabat gives 4, the whole
        /// official-search list, and UlasanPejabat gives 5, the list scoped to repCode.
        /// </summary>
        public PejabatListPage(PejabatType type, string repCode) : this((int)type, repCode) { }
    }

    public class UrusanListPage : ListPage
    {
        public enum UrusanType { SemuaUrusan = 4, UlasanUrusan = 5 }

        public UrusanListPage(int dataCategory, string repCode)
            : base("Urusan", "SelectedUrusan", () => UrusanListService.RefreshDataAsync(dataCategory, repCode), UrusanListService.GetSearchResults) { }

        public UrusanListPage(UrusanType type, string repCode) : this((int)type, repCode) { }
    }

    public class PeguamListPage : ListPage
    {
        /// <summary>
        /// Only 5 is named, so the enum constructor always loads the official-search list scoped to
        /// repCode.
        /// </summary>
        public enum PeguamType { UlasanPeguam = 5 }

        public PeguamListPage(int dataCategory, string repCode)
            : base("Peguam", "SelectedPeguam", () => PeguamListService.RefreshDataAsync(dataCategory, repCode), PeguamListService.GetSearchResults) { }

        public PeguamListPage(PeguamType type, string repCode) : this((int)type, repCode) { }
    }

    public class DaerahListPage : ListPage
    {
        public DaerahListPage(int dataCategory, string repCode)
            : base("Daerah", "SelectedDaerah", () => DaerahListService.RefreshDataAsync(dataCategory, repCode), DaerahListService.GetSearchResults) { }
    }

    public class MukimListPage : ListPage
    {
        public MukimListPage()
            : base("Mukim", "SelectedMukim", MukimListService.RefreshDataAsync, MukimListService.GetSearchResults) { }
    }

    public class JenisHakmilikListPage : ListPage
    {
        public JenisHakmilikListPage(int dataCategory, string repCode)
            : base("Jenis Hakmilik", "SelectedJenisHakmilik", () => JenisHakmilikListService.RefreshDataAsync(dataCategory, repCode), JenisHakmilikListService.GetSearchResults) { }
    }

    public class AccountTypeListPage : ListPage
    {
        public AccountTypeListPage()
            : base("Account Type", "RegisterAccountType", AccountTypeListService.RefreshDataAsync, AccountTypeListService.GetSearchResults) { }
    }
}
