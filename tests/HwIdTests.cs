using System;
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
            hw.m_NetAdapters.Add(0xFFFF001A2B3C4D5E);
            hw.m_Cpus.Add(42);

            cHwId read = new cHwId();
            read.FromBinary(hw.ToBinary());
            Assert.Equal(hw.m_Drives, read.m_Drives);
            Assert.Equal(new UInt64[] { 0x001A2B3C4D5E }, read.m_NetAdapters);
            Assert.Equal(hw.m_Cpus, read.m_Cpus);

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

            Assert.Equal(66, licensed.Match(machine));
            Assert.Equal(0, new cHwId().Match(machine));
        }
    }
}
