// Stand-in for the tax administration's client library: the tax server's receipt for one sent
// invoice, with the Uid and reference number it gave the invoice.
namespace TaxCollectData.Library.Dto.Transfer
{
    public class PacketResponse
    {
        public string Uid { get; set; }
        public string ReferenceNumber { get; set; }
    }
}
