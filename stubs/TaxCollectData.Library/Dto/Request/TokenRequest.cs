// Stand-in for the tax administration's client library: what a token request needs, the tax
// server settings (tax_baseurl, tax_apiversion, tax_clienttype) and the company's memory ID and
// private key.
namespace TaxCollectData.Library.Dto.Request
{
    public class TokenRequest
    {
        public string BaseUrl { get; set; }
        public string ApiVersion { get; set; }
        public string ClientType { get; set; }
        public string MemoryId { get; set; }
        public string PrivateKey { get; set; }
    }
}
