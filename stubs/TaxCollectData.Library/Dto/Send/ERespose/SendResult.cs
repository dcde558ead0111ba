// Stand-in for the tax administration's client library: the body of the answer to a send, one
// receipt per sent invoice, in the order they were sent.
using System.Collections.Generic;
using TaxCollectData.Library.Dto.Transfer;

namespace TaxCollectData.Library.Dto.Send.ERespose
{
    public class SendResult
    {
        public List<PacketResponse> Result { get; set; }
    }
}
