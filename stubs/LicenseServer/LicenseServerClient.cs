// Stand-in for the vendor's licence server, which cannot be reached from here. It always refuses:
// no activation succeeds through it, and it makes no licence.
using System;

namespace LicenseServer
{
    /// <summary>
    /// What the licence server grants for an activation request.
    /// </summary>
    public class LicenseGrant
    {
        public string CountCompany { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public static class LicenseServerClient
    {
        /// <summary>
        /// Asks the server to activate the serial number for this device; null means refused.
        /// </summary>
        public static LicenseGrant RequestActivation(string mobile, string serialNumber, string uniqueDeviceId)
        {
            return null;
        }
    }
}
