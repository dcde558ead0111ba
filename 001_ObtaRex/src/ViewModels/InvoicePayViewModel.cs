namespace ObtaRex.ViewModels
{
    /// <summary>
    /// A payment row of the invoice window's payment grid. KindPardakhtName is the display name of
    /// the payment kind, so the grid needs no lookup.
    /// </summary>
    public class InvoicePayViewModel
    {
        public int ID { get; set; }
        public int Radif { get; set; }
        public string NumSwich { get; set; }
        public string NumPazirande { get; set; }
        public string NumPayane { get; set; }
        public int KindPardakht { get; set; }
        public string KindPardakhtName { get; set; }
        public string NumPeygiri { get; set; }
        public string NumKart { get; set; }
        public string NationalCode { get; set; }
        public string DatePay { get; set; }
        public double SumPay { get; set; }
    }
}
