namespace ObtaRex.ViewModels
{
    public class Enums
    {
        /// <summary>
        /// The subject IDs of the invoice, as seeded into the MozooInvoice table.
        /// </summary>
        public enum IdMozooInvoice
        {
            Foroosh = 1,
            Eslah = 2,
            Bargasht = 4
        }
    }
}
