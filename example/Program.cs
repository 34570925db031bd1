/*
 * Reads this machine's hardware id and prints it as base64. When a licence is passed as the first
 * argument, it also parses that licence and reports the size of its signature and terms. It then
 * reports what percentage of the licence's hardware entries this machine has.
 */
using System;
using Licensing;

namespace Example
{
    // Prints this machine's code; given a licence (base64), reads it and matches its hardware id.
    class Program
    {
        static void Main(string[] args)
        {
            cHwId hw = new cHwId();
            hw.ReadFromSystem();
            Console.WriteLine("Machine code: {0}", hw.ToBase64());

            if (args.Length > 0)
            {
                cLicenseBase license = new cLicenseBase(args[0]);
                // A null terms field is how a blob that is not base64 or is cut short shows up, as
                // the tests expect; the signature may still have been read.
                if (license.m_LicenseTerms == null)
                {
                    Console.WriteLine("The licence could not be read.");
                    return;
                }
                Console.WriteLine("Signature: {0} bytes, terms: {1} bytes", license.m_Signature.Length, license.m_LicenseTerms.ToBinary().Length);
                // A blob that ends right after the terms leaves the hardware id null.
                if (license.m_HwId == null)
                    Console.WriteLine("The licence holds no hardware id.");
                else
                    Console.WriteLine("Hardware id matches this machine: {0}%", license.m_HwId.Match(hw));
            }
        }
    }
}
