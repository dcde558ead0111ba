// Stand-in for the tax administration's client library: one goods line of a waybill invoice.
// The program also stores a list of these as JSON, so the property names must stay as they are.
namespace TaxCollectData.Library.Dto.Content
{
    public class ShippingGoodDto
    {
        public string Sgt { get; set; }
        public string Sgid { get; set; }
    }
}
