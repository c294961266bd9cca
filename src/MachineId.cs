using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

using DeviceId;
using DeviceId.Encoders;
using DeviceId.Formatters;

namespace Selnora.Licensing.Id
{
    public static class MachineId
    {
        /// <summary>
        /// We need at least three fragments of a machine ID to match to consider the machine ID valid.
        /// </summary>
        private const int MinMatchingFragments = 3;

        /// <summary>
        /// This throws NotImplementedException on macOS, and so does VerifyMachineId.
        /// </summary>
        public static string GetMachineId() => RuntimeInformation.IsOSPlatform(OSPlatform.OSX)
            ? getOSXMachineId()
            : getMachineId();

        private static string getOSXMachineId() => throw new NotImplementedException("OSX is not yet supported.");

        /// <summary>
        /// Calculates a machine ID based on the machine's hardware components, including processor ID, motherboard serial number, system drive serial number, OS installation ID, and system UUID.
        /// This uses fragments of a hash of each component to create a unique machine ID.
        /// </summary>
        /// <returns>The generated machine ID (e.g. AAAAAA-BBBBBB-CCCCCC-DDDDDD-EEEEEE)</returns>
        private static string getMachineId()
        {
            var encoder = new HashDeviceIdComponentEncoder(() => SHA256.Create(), new Base64UrlByteArrayEncoder());
            var formatter = new StringDeviceIdFormatter(encoder);
            // Comparison is by position, so the order of these components must not change, or
            // every issued ID stops matching.
            string id = new DeviceIdBuilder()
                .AddProcessorId()
                .AddMotherboardSerialNumber()
                .AddSystemDriveSerialNumber()
                .AddOSInstallationID()
                .AddSystemUUID()
                .UseFormatter(formatter).ToString();

            // Break the ID into fragments for display purposes
            // This is mostly useful for Windows and Linux machines where some values may differ
            string[] fragments = id.Split('.');
            SHA1 fragmentedIdSha1 = SHA1.Create();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < fragments.Length; i++)
            {
                byte[] hashBytes = fragmentedIdSha1.ComputeHash(Encoding.UTF8.GetBytes(fragments[i]));
                // The 20-byte SHA-1 gives 27 Base64 characters once padding is trimmed, so
                // HashFragmentStartIndex + HashFragmentLength must stay at or below 27 or
                // Substring throws. The defaults take characters 8 to 13. Base64 never yields '-',
                // so the fragments cannot contain the separator that VerifyMachineId splits on.
                string hash = Convert.ToBase64String(hashBytes).TrimEnd('=').Replace('+', '*').Replace('/', '#').Substring(HashFragmentStartIndex, HashFragmentLength);
                if (i == 0)
                {
                    sb.AppendFormat("{0}", hash);
                }
                else
                {
                    sb.AppendFormat("-{0}", hash);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Verifies that the provided machine ID is valid for the current machine.
        /// </summary>
        /// <param name="machineId">The machine ID to verify</param>
        /// <returns>True if the machine ID is valid, false otherwise</returns>
        public static bool VerifyMachineId(string machineId)
        {
            string thisMachineId = GetMachineId();

            string[] thisMachineFragments = thisMachineId.Split('-');
            string[] otherMachineFragments = machineId.Split('-');

            int matchingFragments = 0;
            for (int i = 0; i < thisMachineFragments.Length; i++)
            {
                // Fragments are compared position by position. Extra fragments in the given ID are
                // ignored, and a shorter ID simply has fewer chances to match. A null machineId
                // throws here instead of returning false.
                if (i < otherMachineFragments.Length && otherMachineFragments[i] == thisMachineFragments[i])
                {
                    matchingFragments++;
                }
            }

            // With the five components, any three of five matching fragments are accepted.
            return matchingFragments >= MinMatchingFragments;
        }

        /// <summary>
        /// Changing this or HashFragmentLength changes every generated ID, so IDs issued under
        /// other values will no longer verify.
        /// </summary>
        public static int HashFragmentStartIndex { get; set; } = 8;

        public static int HashFragmentLength { get; set; } = 6;
    }
}
