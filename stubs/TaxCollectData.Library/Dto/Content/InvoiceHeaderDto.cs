// Stand-in for the tax administration's client library: the invoice header, with the field
// names of the e-invoice format that the program's files fill. Optional fields are nullable.
using System.Collections.Generic;

namespace TaxCollectData.Library.Dto.Content
{
    public class InvoiceHeaderDto
    {
        // Identity and dates (dates in Unix milliseconds).
        public string Taxid { get; set; }
        public long Indatim { get; set; }
        public long Indati2m { get; set; }
        public int? Inty { get; set; }
        public string Inno { get; set; }
        public string Irtaxid { get; set; }
        public int? Inp { get; set; }
        public int? Ins { get; set; }
        public int? Insr { get; set; }

        // Seller and buyer.
        public string Tins { get; set; }
        public int? Tob { get; set; }
        public string Bid { get; set; }
        public string Tinb { get; set; }
        public string Sbc { get; set; }
        public string Bpc { get; set; }
        public string Bbc { get; set; }
        public int? Ft { get; set; }
        public string Bpn { get; set; }
        public string Tinc { get; set; }

        // Customs, contract and bill.
        public string Scln { get; set; }
        public string Scc { get; set; }
        public string Cdcn { get; set; }
        public int? Cdcd { get; set; }
        public string Crn { get; set; }
        public string Billid { get; set; }

        // Waybill.
        public string Lno { get; set; }
        public string Lrno { get; set; }
        public byte? Lt { get; set; }
        public string Ocu { get; set; }
        public string Oci { get; set; }
        public string Dco { get; set; }
        public string Dci { get; set; }
        public string Tid { get; set; }
        public string Rid { get; set; }
        public string Cno { get; set; }
        public string Did { get; set; }
        public List<ShippingGoodDto> Sg { get; set; }

        // Totals and settlement.
        public decimal? Tprdis { get; set; }
        public decimal? Tdis { get; set; }
        public decimal? Tadis { get; set; }
        public decimal? Tvam { get; set; }
        public decimal? Todam { get; set; }
        public decimal? Tbill { get; set; }
        public decimal? Tonw { get; set; }
        public decimal? Torv { get; set; }
        public decimal? Tocv { get; set; }
        public int? Setm { get; set; }
        public decimal? Cap { get; set; }
        public decimal? Insp { get; set; }
        public decimal? Tvop { get; set; }
        public decimal? Tax17 { get; set; }

        // Notes.
        public string Nti1 { get; set; }
        public string Nti2 { get; set; }
    }
}
