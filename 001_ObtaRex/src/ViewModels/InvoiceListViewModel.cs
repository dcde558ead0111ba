/*
 * One invoice-list row of plain auto-properties without change notification, so edits made in code
 * after binding do not refresh the view.
 */
namespace ObtaRex.ViewModels
{
    public class InvoiceListViewModel
    {
        public int ID { get; set; }
        public int Radif { get; set; }
        public long Code { get; set; }
        public int Kind { get; set; }
        public string CustomerName { get; set; }
        public string CustomerChar { get; set; }
        public string CustomerColor { get; set; }
        public string DateSodoor { get; set; }
        /// <summary>
        /// Typed double, matching the cast in DecimalToDisplayConverter.
        /// </summary>
        public double SumInvoice { get; set; }
        public string TaxId { get; set; }
        public string Marja { get; set; }
        public string RefrenceId { get; set; }
        /// <summary>
        /// Spelled Uid here but UId in ForInvoice; reflection lookups by name are case-sensitive by
        /// default.
        /// </summary>
        public string Uid { get; set; }
        public string Mozoo { get; set; }
        public int IdMozoo { get; set; }
        public int Status { get; set; }
        public string StatusName { get; set; }
        public string StatusTaxSite { get; set; }
        public bool IsSelected { get; set; }
    }
}
