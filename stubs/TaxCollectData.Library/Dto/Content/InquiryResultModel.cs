// Stand-in for the tax administration's client library: the tax server's answer about one sent
// invoice. Status is one of the server's status words (the stand-in server gives SUCCESS for an
// invoice it keeps and NOT_FOUND for an unknown reference).
using System.Collections.Generic;
using TaxCollectData.Library.Dto.Cansel.Response;

namespace TaxCollectData.Library.Dto.Content
{
    public class InquiryResultModel
    {
        public string Status { get; set; }
        public string ReferenceNumber { get; set; }
        public string UId { get; set; }
        public List<ErrorDetail> ErrorDetails { get; set; } = new List<ErrorDetail>();
    }
}
