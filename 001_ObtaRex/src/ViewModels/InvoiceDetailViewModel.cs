/*
 * An invoice line is held as a flat set of values, with the stored IDs kept beside the names shown
 * for them. No field is worked out from another in this class, so every amount holds only what was
 * put in, and changing one updates nothing else.
 */
namespace ObtaRex.ViewModels
{
    /// <summary>
    /// A line of the invoice window's line grid: the stored line joined with the product's name,
    /// tax ID, unit and rates.
    /// </summary>
    public class InvoiceDetailViewModel
    {
        public int ID { get; set; }
        /// <summary>
        /// IDInvoice ties the line to its invoice through that invoice's int ID.
        /// </summary>
        public int IDInvoice { get; set; }
        public int Radif { get; set; }
        public long IDKala { get; set; }
        public string KalaName { get; set; }
        public string KalaIdTax { get; set; }
        public string Vahed { get; set; }
        /// <summary>
        /// Both Vahed and VahedId are carried, so the grid text and the stored ID can disagree if
        /// only one of them is set.
        /// </summary>
        public int VahedId { get; set; }
        public string Barcode { get; set; }
        public double Tedad { get; set; }
        public double VaznKhales { get; set; }
        /// <summary>
        /// The amounts are double, while the library's InvoiceBodyDto holds decimal?, so moving a
        /// line into that DTO needs a conversion, and a double cannot hold every decimal amount
        /// exactly.
        /// </summary>
        public double Mablagh { get; set; }
        public double MizanArz { get; set; }
        public string NoeArz { get; set; }
        public double NerkhArzBaRial { get; set; }
        public double ArzeshRiali { get; set; }
        public double ArzeshArzi { get; set; }
        public double MabGhablTakhfif { get; set; }
        public double MabTakhfif { get; set; }
        public double MabBaadTakhfif { get; set; }
        public double NerkhMaliat { get; set; }
        public double MabMaliat { get; set; }
        public string MozooSaierMaliat { get; set; }
        public double NerkhSaierMaliat { get; set; }
        public double MabSaierMaliat { get; set; }
        public string MozooSaierVojooh { get; set; }
        public double NerkhSaierVojooh { get; set; }
        public double MabSaierVojooh { get; set; }
        public double OjratSakht { get; set; }
        public double SoodForooshande { get; set; }
        public double HagholAmal { get; set; }
        public double SumOjrat { get; set; }
        public double Naghd { get; set; }
        public double SumMaliatAzPardakht { get; set; }
        public string HagholAmalId { get; set; }
        public double SumMablagh { get; set; }
        public double DiffBuySellArz { get; set; }
        public double MakhazMaliatArz { get; set; }
        public double NerkhMaliatSoodOjrat { get; set; }
        public double AyarTala { get; set; }
    }
}
