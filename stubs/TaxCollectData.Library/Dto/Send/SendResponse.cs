// Stand-in for the tax administration's client library: the tax server's answer to a send of
// invoices, read by the program as Body.Result.
using TaxCollectData.Library.Dto.Send.ERespose;

namespace TaxCollectData.Library.Dto.Send
{
    public class SendResponse
    {
        public SendResult Body { get; set; }
    }
}
