// Stand-in for the tax administration's client library: one payment of an invoice, with the
// field names of the e-invoice format that the program's files fill.
namespace TaxCollectData.Library.Dto.Content
{
    public class PaymentDto
    {
        public string Iinn { get; set; }
        public string Acn { get; set; }
        public string Trmn { get; set; }
        public int? Pmt { get; set; }
        public string Trn { get; set; }
        public string Pcn { get; set; }
        public string Pid { get; set; }
        public long? Pdt { get; set; }
        public long? Pv { get; set; }
    }
}
