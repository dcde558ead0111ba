// Stand-in for the tax administration's client library: the token the tax server hands out.
namespace TaxCollectData.Library.Dto.Respone
{
    public class TokenModel
    {
        public string Token { get; set; }
    }
}
