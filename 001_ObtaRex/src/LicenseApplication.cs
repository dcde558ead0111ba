/*
 * Creates, signs, stores and checks a license tied to the current machine. A license's fields go
 * one per line into a text file, followed by a Base64 RSA signature over a SHA-256 hash of those
 * fields plus a fixed suffix. Signing reads the private key file beside the executable and
 * checking reads the public key file there, so both files (as written by CreatePubPvKey) must
 * exist first. The device ID is an MD5 hex digest of a processor ID and a motherboard serial read
 * through WMI, with registry values as fallbacks.
 */
using MahApps.Metro.IconPacks;
using Microsoft.Win32;
using System;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace ObtaRex
{
    public class LicenseApplication
    {
        public string Mobile { get; set; }
        public string SerialNumber { get; set; }
        public string CountCompany { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string UniqueID { get; set; }
        public byte[] Signature { get; set; }


        /// <summary>
        /// Writes seven lines in the fixed order that LoadLicenseFromFile reads back by index:
        /// mobile, serial, company count, start date, end date, device ID, signature. Dates are
        /// printed with DateTime.ToString() under the current culture, so both signing and
        /// verifying depend on that culture's date format.
        /// </summary>
        public void SaveToFile(string filePath)
        {
            var lines = new string[7];
            lines[0] = Mobile;
            lines[1] = SerialNumber;
            lines[2] = CountCompany;
            lines[3] = StartDate.ToString();
            lines[4] = EndDate.ToString();
            lines[5] = UniqueID;
            // The hash input joins the fields with no separators and adds a fixed suffix at the
            // end. VerifySignature must build the same string in the same order, or every check
            // fails.
            var data = Encoding.UTF8.GetBytes(Mobile + SerialNumber + CountCompany + StartDate.ToString() + EndDate.ToString() + UniqueID+ "Bahram");
            var hash = SHA256.Create().ComputeHash(data);

            // Despite the .pem extension, the file holds the XML key format produced by
            // ToXmlString, which is why FromXmlString loads it.
            var privateKeyXml = File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "private_key_Brivoro.pem"));

            var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(privateKeyXml);
            // SignHash takes the digest that was already computed. The OID names SHA-256 so that
            // the signature records which hash it covers.
            Signature = rsa.SignHash(hash, CryptoConfig.MapNameToOID("SHA256"));

            lines[6] = Convert.ToBase64String(Signature);

            File.WriteAllLines(filePath, lines);
        }

        /// <summary>
        /// Only the signature is checked. The start and end dates are not compared with today here.
        /// </summary>
        public bool IsValid()
        {
            return VerifySignature();
        }

        private bool VerifySignature()
        {
            var publicKeyXml = File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "public_key_Brivoro.pem"));

            var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(publicKeyXml);

            // Unlike signing, the device part comes from GetUniqueDeviceID on the running machine
            // and not from the stored UniqueID. A file copied to a machine with a different ID
            // therefore fails, and so does any change to the other fields or to how dates print.
            var data = Encoding.UTF8.GetBytes(Mobile + SerialNumber + CountCompany + StartDate.ToString() + EndDate.ToString() + GetUniqueDeviceID() + "Bahram");
            var hash = SHA256.Create().ComputeHash(data);

            // VerifyHash returns false on a mismatch instead of throwing.
            return rsa.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA256"), Signature);
        }

        public static LicenseApplication LoadLicenseFromFile(string filePath)
        {
            // Returns null when the file is missing or has fewer than five lines. A parse failure
            // is shown to the user in a dialog and also yields null.
            if (!File.Exists(filePath)) return null;

            var lines = File.ReadAllLines(filePath);
            if (lines.Length < 5) return null;
            try
            {
                return new LicenseApplication
                {
                    Mobile = lines[0],
                    SerialNumber = lines[1],
                    CountCompany = lines[2],
                    StartDate = DateTime.Parse(lines[3]),
                    EndDate = DateTime.Parse(lines[4]),
                    UniqueID = lines[5],
                    Signature = Convert.FromBase64String(lines[6])
                };
            }
            catch (Exception ex)
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "خطا در فعالساز نرم افزار" + Environment.NewLine + ex.Message, "error");
                win.ShowDialog();
                return null;
            }
        }

        /// <summary>
        /// Signs a 30-day license for this machine starting today and overwrites the license file
        /// beside the executable. Any failure, such as a missing private key file, is shown in a
        /// dialog rather than thrown.
        /// </summary>
        public static void CreateDemoLicense()
        {
            try
            {
                LicenseApplication license = new LicenseApplication
                {
                    Mobile = "88888888" ,
                    SerialNumber = "Demo" ,
                    CountCompany = "1" ,
                    StartDate = DateTime.Today ,
                    EndDate = DateTime.Today.AddDays(30),
                    UniqueID = GetUniqueDeviceID()
            };
                string licensePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "license_Brivoro.lic");
                license.SaveToFile(licensePath);
            }
            catch (Exception ex)
            {
                winMessageDialog win = new winMessageDialog(false, "خطا", "خطا در فعالساز نرم افزار" + Environment.NewLine + ex.Message, "error");
                win.ShowDialog();
            }
        }
        /// <summary>
        /// Builds the license like the demo path but from caller-supplied fields and the current
        /// device ID. Exceptions propagate to the caller instead of being shown.
        /// </summary>
        public static void CreateLifeLicense(string mobile, string serialnum, string countcompany, DateTime startdate, DateTime enddate)
        {
            LicenseApplication l_license = new LicenseApplication
            {
                Mobile = mobile ,
                SerialNumber = serialnum ,
                CountCompany = countcompany ,
                StartDate = startdate,
                EndDate = enddate,
                UniqueID = GetUniqueDeviceID()
            };
            string l_licensePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "license_Brivoro.lic");
            l_license.SaveToFile(l_licensePath);
        }

        /// <summary>
        /// Generates a new 2048-bit key pair and overwrites both key files. Licenses signed with an
        /// earlier private key no longer verify against the new public key.
        /// </summary>
        public static void CreatePubPvKey()
        {
            var rsa = new RSACryptoServiceProvider(2048);


            string path = AppDomain.CurrentDomain.BaseDirectory;
            var privateKeyXml = System.IO.Path.Combine(path, "private_key_Brivoro.pem");
            var privateKey = rsa.ToXmlString(true);
            File.WriteAllText(privateKeyXml, privateKey);
            var publicKeyXml = System.IO.Path.Combine(path, "public_key_Brivoro.pem");
            var publicKey = rsa.ToXmlString(false);
            File.WriteAllText(publicKeyXml, publicKey);
        }

        /// <summary>
        /// Returns 32 uppercase hex characters, the MD5 of the processor ID followed by the
        /// motherboard serial, so the same hardware gives the same ID across runs.
        /// </summary>
        public static string GetUniqueDeviceID()
        {
            string cpuId = "";
            string motherboardSerial = "";

            // Get CPU ID
            try
            {
                ManagementObjectSearcher cpuSearcher = new ManagementObjectSearcher("select ProcessorId from Win32_Processor");
                foreach (ManagementObject obj in cpuSearcher.Get())
                {
                    // Only the first processor is read. If its ProcessorId is null, the machine
                    // GUID is used instead. GetMachineGuid throws when that GUID is absent, and
                    // the catch below then falls back to the product key.
                    if (obj["ProcessorId"] != null)
                    {
                        cpuId = obj["ProcessorId"].ToString();
                        break;
                    }
                    // If empty, return the machine ID
                    cpuId = GetMachineGuid();
                    break;

                }
            }
            catch
            {
                cpuId = GetWindowsProductKey();
            }

            // Get Motherboard Serial Number
            try
            {
                ManagementObjectSearcher mbSearcher = new ManagementObjectSearcher("select SerialNumber from Win32_BaseBoard");
                foreach (ManagementObject obj in mbSearcher.Get())
                {
                    // The first baseboard follows the same pattern: a null serial or any exception
                    // switches to the product-key string. That string can itself be the not-found
                    // message.
                    if (obj["SerialNumber"] != null)
                    {
                        motherboardSerial = obj["SerialNumber"].ToString();
                        break;
                    }
                    // If empty, return the Windows product key
                    motherboardSerial = GetWindowsProductKey();
                    break;
                }
            }
            catch 
            {
                motherboardSerial = GetWindowsProductKey();
            }
            // Combine the IDs
            string combinedID = cpuId + motherboardSerial;

            // Generate a consistent hash from the combined IDs
            using (MD5 md5 = MD5.Create())
            {
                // If a query returns no objects, its part stays an empty string, and the
                // combination still hashes to a stable value.
                byte[] inputBytes = Encoding.ASCII.GetBytes(combinedID);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // X2 gives two uppercase hex digits per byte, so the 16 MD5 bytes become 32
                    // characters.
                    sb.Append(hashBytes[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }
        /// <summary>
        /// Returns the decoded value, or a fixed message when the registry key or value is absent,
        /// so the result is never null.
        /// </summary>
        private static string GetWindowsProductKey()
        {
            string keyPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            string valueName = "DigitalProductId";

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                if (key != null)
                {
                    var value = key.GetValue(valueName);
                    if (value != null)
                    {
                        return DecodeProductKey((byte[])value);
                    }
                }
            }

            return "Product Key not found.";
        }

        /// <summary>
        /// Treats the 16 bytes at offsets 52 to 67 as one number, with offset 67 most significant,
        /// and divides it by 24 twenty-five times. Each remainder indexes the 24-character table,
        /// filling the output from the last position to the first. The division overwrites those
        /// bytes in the array passed in.
        /// </summary>
        private static string DecodeProductKey(byte[] digitalProductId)
        {
            const int keyOffset = 52;
            char[] digits = new char[] {
            'B', 'C', 'D', 'F', 'G', 'H', 'J', 'K',
            'M', 'P', 'Q', 'R', 'T', 'V', 'W', 'X',
            'Y', '2', '3', '4', '6', '7', '8', '9'
        };
            char[] keyOutput = new char[25];

            for (int i = 24; i >= 0; i--)
            {
                int current = 0;
                for (int j = keyOffset + 15; j >= keyOffset; j--)
                {
                    // Multiplication binds tighter than ^, and current is below 24, so current*256
                    // has a zero low byte. XOR with the byte therefore equals adding it, which
                    // forms the next partial dividend.
                    current = current * 256 ^ digitalProductId[j];
                    digitalProductId[j] = (byte)(current / 24);
                    current = current % 24;
                }
                keyOutput[i] = digits[current];
            }

            // Writes '-' over the characters at positions 0, 5, 10, 15 and 20 of the 25.
            for (int i = 0; i < 25; i += 5)
            {
                keyOutput[i] = '-';
            }

            return new string(keyOutput);
        }
        /// <summary>
        /// Throws when the value is absent; GetUniqueDeviceID relies on that exception to reach its
        /// product-key fallback.
        /// </summary>
        private static string GetMachineGuid()
        {
            string keyPath = @"SOFTWARE\Microsoft\Cryptography";
            string valueName = "MachineGuid";

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                if (key != null)
                {
                    var value = key.GetValue(valueName);
                    if (value != null)
                    {
                        return value.ToString();
                    }
                }
            }
            throw new Exception("Machine GUID not found.");
        }
    }
}
