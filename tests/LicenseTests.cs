/*
 * Tests cLicenseBase serialisation. A sample licence is written to its signed blob and parsed back
 * through the base64 constructor, and the unsigned blob is compared with the signed one. Malformed
 * or truncated input is checked to leave the later fields null.
 */
using System;
using System.Linq;
using Licensing;
using Xunit;

namespace Tests
{
    public class LicenseTests
    {
        static cLicenseBase Sample()
        {
            cHwId hw = new cHwId();
            hw.m_Drives.Add(0x5A3C9E12);
            hw.m_NetAdapters.Add(0x001A2B3C4D5E);
            hw.m_Cpus.Add(0xBFEBFBFF000906EA);
            return new cLicenseBase { m_Signature = new Byte[] { 9, 8, 7 }, m_LicenseTerms = cTerms.FromBinary(new Byte[] { 1, 2, 3, 4 }), m_HwId = hw };
        }

        [Fact]
        public void SignedBlobReadsBack()
        {
            cLicenseBase written = Sample();
            // The constructor takes text, so the signed blob is base64-encoded first.
            cLicenseBase read = new cLicenseBase(Convert.ToBase64String(written.SignedLicenseBlob));

            Assert.Equal(written.m_Signature, read.m_Signature);
            Assert.Equal(written.m_LicenseTerms.ToBinary(), read.m_LicenseTerms.ToBinary());
            Assert.Equal(written.m_HwId.m_Drives, read.m_HwId.m_Drives);
            Assert.Equal(written.m_HwId.m_NetAdapters, read.m_HwId.m_NetAdapters);
            Assert.Equal(written.m_HwId.m_Cpus, read.m_HwId.m_Cpus);
        }

        [Fact]
        public void LicenseBlobIsSignedBlobLessSignature()
        {
            cLicenseBase license = Sample();
            // The signed blob starts with a two-byte length and then the signature, so skipping 2
            // + 3 bytes must leave exactly the unsigned blob.
            Assert.Equal(license.SignedLicenseBlob.Skip(2 + license.m_Signature.Length), license.LicenseBlob);
        }

        [Fact]
        public void BadOrShortBlobLeavesFieldsNull()
        {
            // Text that is not base64 is expected to leave the fields null rather than throw.
            cLicenseBase bad = new cLicenseBase("not base64!");
            Assert.Null(bad.m_Signature);
            Assert.Null(bad.m_LicenseTerms);

            // signature of 3 bytes announced, terms length cut off
            cLicenseBase shortBlob = new cLicenseBase(Convert.ToBase64String(new Byte[] { 3, 0, 9, 8, 7, 4 }));
            // Bytes 3,0 give a signature length of 3, so 9,8,7 are read; the lone 4 cannot hold a
            // two-byte terms length.
            Assert.Equal(new Byte[] { 9, 8, 7 }, shortBlob.m_Signature);
            Assert.Null(shortBlob.m_LicenseTerms);
            Assert.Null(shortBlob.m_HwId);

            // Traced: 1,0 gives the one-byte signature 9, and 2,0 gives the two terms bytes 5,6;
            // the blob ends there, so no hardware id is read.
            cLicenseBase noHw = new cLicenseBase(Convert.ToBase64String(new Byte[] { 1, 0, 9, 2, 0, 5, 6 }));
            Assert.Equal(new Byte[] { 5, 6 }, noHw.m_LicenseTerms.ToBinary());
            Assert.Null(noHw.m_HwId);
        }
    }
}
