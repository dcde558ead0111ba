// Stand-in for TaxApiService of the tax administration's client library: the single entry point
// through which the program reaches the tax server (TaxApis) and the tax ID builder.
namespace TaxCollectData.Library.Business
{
    public sealed class TaxApiService
    {
        public static TaxApiService Instance { get; } = new TaxApiService();

        private TaxApiService()
        {
        }

        public TaxApis TaxApis { get; } = new TaxApis();

        public TaxIdGenerator TaxIdGenerator { get; } = new TaxIdGenerator();
    }
}
