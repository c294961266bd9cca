using System;

using Selnora.Licensing.Id;

namespace Selnora.Licensing.Id.Example
{
    public static class Program
    {
        /// <summary>
        /// Prints this machine's ID, or, given an ID, whether it is valid for this machine.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine(MachineId.GetMachineId());
            }
            else
            {
                Console.WriteLine(MachineId.VerifyMachineId(args[0]) ? "valid" : "not valid");
            }
        }
    }
}
