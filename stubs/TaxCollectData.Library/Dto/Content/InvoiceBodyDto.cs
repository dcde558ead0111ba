// Stand-in for the tax administration's client library: one item line of an invoice, with the
// field names of the e-invoice format that the program's files fill. Optional fields are
// nullable.
namespace TaxCollectData.Library.Dto.Content
{
    public class InvoiceBodyDto
    {
        // Goods or service.
        public string Sstid { get; set; }
        public string Sstt { get; set; }
        public decimal? Am { get; set; }
        public string Mu { get; set; }
        public decimal? Nw { get; set; }
        public decimal? Fee { get; set; }

        // Currency.
        public decimal? Cfee { get; set; }
        public string Cut { get; set; }
        public decimal? Exr { get; set; }
        public decimal? Ssrv { get; set; }
        public decimal? Sscv { get; set; }
        public decimal? Cpr { get; set; }
        public long? Sovat { get; set; }

        // Amounts and taxes.
        public decimal? Prdis { get; set; }
        public decimal? Dis { get; set; }
        public decimal? Adis { get; set; }
        public decimal? Vra { get; set; }
        public decimal? Vam { get; set; }
        public string Odt { get; set; }
        public decimal? Odr { get; set; }
        public decimal? Odam { get; set; }
        public string Olt { get; set; }
        public decimal? Olr { get; set; }
        public decimal? Olam { get; set; }

        // Gold and jewellery.
        public decimal? Consfee { get; set; }
        public decimal? Spro { get; set; }
        public decimal? Bros { get; set; }
        public decimal? Tcpbs { get; set; }
        public decimal? Cui { get; set; }

        // Payment share, brokerage contract and line total.
        public decimal? Cop { get; set; }
        public decimal? Vop { get; set; }
        public string Bsrn { get; set; }
        public decimal? Tsstam { get; set; }
    }
}
