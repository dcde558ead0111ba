// Stand-in for the tax administration's client library: one error in an answer of the tax
// server, as the answers to inquiries and cancellations carry them.
namespace TaxCollectData.Library.Dto.Cansel.Response
{
    public class ErrorDetail
    {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
