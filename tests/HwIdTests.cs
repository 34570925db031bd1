/*
 * Exercises cHwId's binary round trip, its base64 form and its match percentage. It also reads
 * hardware entries through the WMI query layer, fed from a temporary file named by WMI_DATA.
 */
using System;
using System.IO;
using System.Linq;
using Licensing;
using Xunit;

namespace Tests
{
    public class HwIdTests
    {
        [Fact]
        public void BinaryKeepsLowSixMacBytesAndBase64IsXored()
        {
            cHwId hw = new cHwId();
            hw.m_Drives.Add(0xDEADBEEF);
            // The top two bytes are set so the round trip shows that only the low six MAC bytes
            // survive: 0xFFFF001A2B3C4D5E comes back as 0x001A2B3C4D5E.
            hw.m_NetAdapters.Add(0xFFFF001A2B3C4D5E);
            hw.m_Cpus.Add(42);

            cHwId read = new cHwId();
            read.FromBinary(hw.ToBinary());
            Assert.Equal(hw.m_Drives, read.m_Drives);
            Assert.Equal(new UInt64[] { 0x001A2B3C4D5E }, read.m_NetAdapters);
            Assert.Equal(hw.m_Cpus, read.m_Cpus);

            // The expected text is built by XORing every binary byte with 0x55 before encoding.
            Assert.Equal(Convert.ToBase64String(hw.ToBinary().Select(b => (Byte)(b ^ 0x55)).ToArray()), hw.ToBase64());
        }

        [Fact]
        public void MatchGivesPercentOfEntriesFound()
        {
            cHwId licensed = new cHwId();
            licensed.m_Drives.Add(1);
            licensed.m_NetAdapters.Add(2);
            licensed.m_Cpus.Add(3);
            cHwId machine = new cHwId();
            machine.m_Drives.Add(1);
            machine.m_Cpus.Add(3);

            // Two of the three licensed entries are present (drive 1 and cpu 3), and 200/3 gives
            // 66, so the percentage is expected to round down.
            Assert.Equal(66, licensed.Match(machine));
            // An empty hardware id is expected to score 0 rather than fail.
            Assert.Equal(0, new cHwId().Match(machine));
        }

        [Fact]
        public void ReadFromSystemKeepsFixedDisksAndPhysicalEthernet()
        {
            string data = Path.GetTempFileName();
            // Each line is one instance; the extra rows hold a non-hex serial, a drive type other
            // than 3, a non-physical adapter and an adapter type other than 0, and each should be
            // dropped.
            File.WriteAllLines(data, new[] {
                "Win32_LogicalDisk DriveType=3 VolumeSerialNumber=0000ABCD",
                "Win32_LogicalDisk DriveType=3 VolumeSerialNumber=nothex",
                "Win32_LogicalDisk DriveType=4 VolumeSerialNumber=00001234",
                "Win32_NetworkAdapter AdapterTypeID=0 PhysicalAdapter=True MACAddress=00-1A-2B-3C-4D-5E",
                "Win32_NetworkAdapter AdapterTypeID=0 PhysicalAdapter=False MACAddress=02:00:00:00:00:01",
                "Win32_NetworkAdapter AdapterTypeID=9 PhysicalAdapter=True MACAddress=02:00:00:00:00:02",
                "Win32_Processor ProcessorId=BFEBFBFF000906EA" });
            // The searcher reads this file on every Get call, so the variable must be set before
            // ReadFromSystem.
            Environment.SetEnvironmentVariable("WMI_DATA", data);
            try
            {
                cHwId hw = new cHwId();
                hw.ReadFromSystem();
                // Serial 0000ABCD is read as hex, giving 0xABCD; the nothex and DriveType=4 rows
                // add nothing.
                Assert.Equal(new UInt32[] { 0xABCD }, hw.m_Drives);
                Assert.Equal(new UInt64[] { 0x001A2B3C4D5E }, hw.m_NetAdapters);
                Assert.Equal(new UInt64[] { 0xBFEBFBFF000906EA }, hw.m_Cpus);
            }
            finally
            {
                File.Delete(data);
            }
        }
    }
}
