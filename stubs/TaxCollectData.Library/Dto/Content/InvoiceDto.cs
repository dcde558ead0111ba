// Stand-in for the tax administration's client library: one invoice as the program sends it,
// header, item lines and payments.
using System.Collections.Generic;

namespace TaxCollectData.Library.Dto.Content
{
    public class InvoiceDto
    {
        public InvoiceHeaderDto Header { get; set; }
        public List<InvoiceBodyDto> Body { get; set; }
        public List<PaymentDto> Payments { get; set; }
    }
}
