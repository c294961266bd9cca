/*
 * Checks MachineId's public contract: an ID is five dash-joined fragments, each HashFragmentLength
 * characters long and the same on every call, and verification passes once at least three
 * fragments match this machine's by position. Replace builds IDs with chosen fragments spoiled.
 * The last test changes static fragment settings that every test shares, so it sets them back in
 * finally.
 */
using System;

using Xunit;

namespace Selnora.Licensing.Id.Tests
{
    public class MachineIdTests
    {
        /// <summary>
        /// A fragment that Base64 never yields, so it can never match one of this machine's.
        /// </summary>
        private const string Foreign = "!!!!!!";

        /// <summary>
        /// Overwrites each listed position with Foreign; a position past the fragment count throws.
        /// </summary>
        private static string Replace(string id, params int[] positions)
        {
            string[] fragments = id.Split('-');
            foreach (int i in positions)
            {
                fragments[i] = Foreign;
            }

            return string.Join("-", fragments);
        }

        [Fact]
        public void GetMachineIdGivesFiveStableFragments()
        {
            string id = MachineId.GetMachineId();

            string[] fragments = id.Split('-');
            Assert.Equal(5, fragments.Length);
            Assert.All(fragments, f => Assert.Equal(MachineId.HashFragmentLength, f.Length));
            Assert.Equal(id, MachineId.GetMachineId());
        }

        [Fact]
        public void VerifyMachineIdNeedsThreeFragmentsMatchingByPosition()
        {
            string id = MachineId.GetMachineId();
            string[] fragments = id.Split('-');

            Assert.True(MachineId.VerifyMachineId(id));
            // Positions 0, 2 and 4 still match, three in all, so this passes, while spoiling those
            // three instead leaves only two matches.
            Assert.True(MachineId.VerifyMachineId(Replace(id, 1, 3)));
            Assert.False(MachineId.VerifyMachineId(Replace(id, 0, 2, 4)));
            // Dropped trailing fragments count as mismatches: keeping three passes, keeping two
            // fails.
            Assert.True(MachineId.VerifyMachineId(string.Join("-", fragments, 0, 3)));
            Assert.False(MachineId.VerifyMachineId(string.Join("-", fragments, 0, 2)));
            // A sixth, foreign fragment does not undo the three matches at positions 0, 2 and 4.
            Assert.True(MachineId.VerifyMachineId(Replace(id, 1, 3) + "-" + Foreign));
        }

        [Fact]
        public void VerifyMachineIdRefusesEmptyAndThrowsOnNull()
        {
            Assert.False(MachineId.VerifyMachineId(""));
            Assert.Throws<NullReferenceException>(() => MachineId.VerifyMachineId(null));
        }

        [Fact]
        public void HashFragmentSettingsChangeEveryFragment()
        {
            string defaultId = MachineId.GetMachineId();
            try
            {
                MachineId.HashFragmentStartIndex = 2;
                Assert.False(MachineId.VerifyMachineId(defaultId));

                MachineId.HashFragmentLength = 9;
                Assert.All(MachineId.GetMachineId().Split('-'), f => Assert.Equal(9, f.Length));
            }
            finally
            {
                // Sets the shared statics to 8 and 6 even when an assertion fails, so other tests
                // never run with 2 or 9.
                MachineId.HashFragmentStartIndex = 8;
                MachineId.HashFragmentLength = 6;
            }
        }
    }
}
