namespace ObtaRex.Models
{
    /// <summary>
    /// One entry in the fixed city list, pairing a display name with the code stored for it, in the
    /// same way as CountriesModel.
    /// </summary>
    public class CitiesModel
    {
        public string CityName { get; set; }
        public string CityCode { get; set; }

        public CitiesModel(string name, string code)
        {
            CityName = name;
            CityCode = code;
        }
    }
}
