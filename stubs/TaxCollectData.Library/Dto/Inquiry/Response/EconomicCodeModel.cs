// Stand-in for the tax administration's client library: what the tax server tells about an
// economic code. The program reads it through its string form, "{ Name = …, Status = …,
// PersonType = …, PostalCode = …, Address = …, NationalId = … }", in this order, which a record
// gives.
namespace TaxCollectData.Library.Dto.Inquiry.Response
{
    public sealed record EconomicCodeModel(string Name, string Status, string PersonType, string PostalCode, string Address, string NationalId);
}
