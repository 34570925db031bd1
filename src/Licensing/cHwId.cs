/*
 * Builds a hardware fingerprint from WMI: volume serial numbers of logical disks, MAC addresses of
 * physical network adapters and processor IDs, each parsed from hex into an integer list.
 * ReadFromSystem fills the lists from the local machine, FromBinary fills them from bytes written
 * by ToBinary, and ToBase64 wraps ToBinary for text. Match compares a filled instance against
 * another and returns the share of this instance's entries found in the other as a whole
 * percentage. Both fill methods append to the lists and never clear them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Management;
using System.IO;
using System.Windows.Forms;
using System.Windows.Automation;
using System.Globalization;
using System.Security.Cryptography;

namespace Licensing
{
    //------------
    // hw props from system
    //------------
    public class cHwId
    {
        /// <summary>
        /// Each list holds one entry per device whose value parsed, in query or stream order, and
        /// ToBinary keeps that order.
        /// </summary>
        public List<UInt32> m_Drives = new List<UInt32>();
        public List<UInt64> m_NetAdapters = new List<UInt64>();
        public List<UInt64> m_Cpus = new List<UInt64>();

        public cHwId() { }

        /// <summary>
        /// Runs three WMI queries in turn. An entry whose value does not parse as hex is skipped
        /// without error, so a list may be shorter than the device count or empty.
        /// </summary>
        public void ReadFromSystem()
        {
            // Disk volume serial number
            // get Drive volume:
            ManagementObjectSearcher diskSearcher = new ManagementObjectSearcher("Select volumeserialnumber,drivetype From Win32_LogicalDisk");
            foreach (ManagementObject queryObj in diskSearcher.Get())
            {
                if (queryObj["Drivetype"].ToString() == "3")
                {
                    Console.WriteLine("HD {0}", queryObj["volumeserialnumber"]);
                    UInt32 sn;
                    // The serial is read as a hex string, so 1A2B3C4D becomes 0x1A2B3C4D, which
                    // fits in a UInt32.
                    if (UInt32.TryParse(queryObj["volumeserialnumber"].ToString(), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out sn))
                    {
                        m_Drives.Add(sn);
                    }

                    Console.WriteLine("----");
                }
            }
        
            // Network adapters:
            // This is has multiple objects and we will allow any to match.
            ManagementObjectSearcher adapterSearcher = new ManagementObjectSearcher("Select MACAddress From Win32_networkadapter where AdapterTypeID='0' and PhysicalAdapter='True'");
            foreach (ManagementObject queryObj in adapterSearcher.Get())
            {
                foreach (PropertyData pd in queryObj.Properties)
                {
                    Console.WriteLine("net {0}: {1}", pd.Name , pd.Value);
                }

                UInt64 mac;
                // Separators are stripped, so a MAC such as 00:1A:2B:3C:4D:5E parses as the 48-bit
                // value 0x001A2B3C4D5E and the top two bytes of the UInt64 stay zero; ToBinary
                // relies on this to store only six bytes.
                if (UInt64.TryParse(queryObj["MACAddress"].ToString().Replace(":", "").Replace("-",""), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out mac))
                {
                    m_NetAdapters.Add(mac);
                }
            }
        
            // Cpus:
            // for single or multi processor non-hyperthread systme we need to have a list of all cpus (cores)
            ManagementObjectSearcher cpuSearcher = new ManagementObjectSearcher("Select ProcessorId From Win32_Processor");
            foreach (ManagementObject queryObj in cpuSearcher.Get())
            {
                UInt64 sn;
                // One entry is added for each Win32_Processor object whose ProcessorId parses as
                // 64-bit hex.
                if (UInt64.TryParse(queryObj["ProcessorId"].ToString(), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out sn))
                {
                    m_Cpus.Add(sn);
                }
            }
        }

        /// <summary>
        /// Writes the drives, then the adapters, then the CPUs, each as one count byte followed by
        /// its little-endian entries: 4 bytes per drive, 6 per adapter and 8 per CPU. For example,
        /// 1 drive, 2 adapters and 1 CPU give 1+4+1+12+1+8 = 27 bytes.
        /// </summary>
        public Byte[] ToBinary()
        {
            using (MemoryStream memstream = new MemoryStream())
            {
                Int32 x;
                using (BinaryWriter bw = new BinaryWriter(memstream))
                {
                    // The count must fit in one byte, so only the first 255 entries of a list are
                    // written, and FromBinary reads back exactly that many.
                    x = (m_Drives.Count < 255) ? m_Drives.Count : 255;
                    bw.Write((Byte)(x & 0xff));
                    for (int i = 0; i < x; i++)
                    {
                        bw.Write(m_Drives[i]);
                    }

                    x = (m_NetAdapters.Count < 255) ? m_NetAdapters.Count : 255;
                    bw.Write((Byte)(x & 0xff));
                    for (int i = 0; i < x; i++)
                    {
                        // write 6 of the 8 mac address bytes.
                        Byte[] b = BitConverter.GetBytes(m_NetAdapters[i]);
                        // On a little-endian machine these are the low six bytes, which hold the
                        // whole 48-bit MAC.
                        bw.Write(b, 0, 6);
                    }

                    x = (m_Cpus.Count < 255) ? m_Cpus.Count : 255;
                    bw.Write((Byte)(x & 0xff));
                    for (int i = 0; i < x; i++)
                    {
                        bw.Write(m_Cpus[i]);
                    }
                }
                // ToArray is called after the writer is disposed, which MemoryStream permits, so
                // every flushed byte is included.
                return memstream.ToArray();
            }
        }

        public string ToBase64()
        {
            Byte[] bytes = ToBinary();
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Each byte is XORed with 0x55 before encoding, and XORing the decoded bytes
                    // with 0x55 again restores the ToBinary layout.
                    bytes[i] = (Byte)(bytes[i] ^ 0x55);
                }

                return Convert.ToBase64String(bytes);
            }
            return "";
        }

        /// <summary>
        /// Reads the ToBinary layout. If the array runs out, ReadByte, ReadUInt32 and ReadUInt64
        /// throw EndOfStreamException, and any entries already read stay in the lists.
        /// </summary>
        public void FromBinary(Byte[] bytes)
        {
            using (MemoryStream memstream = new MemoryStream(bytes))
            {
                Int32 x;
                using (BinaryReader br = new BinaryReader(memstream))
                {
                    x = br.ReadByte();
                    for (int i = 0; i < x; i++)
                    {
                        m_Drives.Add(br.ReadUInt32());
                    }

                    x = br.ReadByte();
                    for (int i = 0; i < x; i++)
                    {
                        // read 6 of the 8 mac address bytes.
                        Byte[] b = br.ReadBytes(6);
                        // The six stored bytes are padded with two zero bytes to rebuild the
                        // UInt64 that ReadFromSystem produced.
                        Byte[] b2 = new Byte[8];
                        b.CopyTo(b2, 0);
                        m_NetAdapters.Add(BitConverter.ToUInt64(b2,0));
                    }

                    x = br.ReadByte();
                    for (int i = 0; i < x; i++)
                    {
                        m_Cpus.Add(br.ReadUInt64());
                    }
                }
            }
        }

        // matches and returns a percentage (of what matched)
        public int Match(cHwId _hwid)
        {
            int matched = 0;

            // The denominator counts only this instance's entries, so extra entries in _hwid do
            // not lower the score.
            int total = m_Drives.Count + m_NetAdapters.Count + m_Cpus.Count;

            if (total > 0)
            {
                for (int j = 0; j < m_Drives.Count; j++)
                {
                    for (int i = 0; i < _hwid.m_Drives.Count; i++)
                    {
                        if (_hwid.m_Drives[i] == m_Drives[j])
                        {
                            matched++;
                            // The break makes each entry count at most once, even when _hwid holds
                            // it several times.
                            break;
                        }
                    }
                }
                for (int j = 0; j < m_NetAdapters.Count; j++)
                {
                    for (int i = 0; i < _hwid.m_NetAdapters.Count; i++)
                    {
                        if (_hwid.m_NetAdapters[i] == m_NetAdapters[j])
                        {
                            matched++;
                            break;
                        }
                    }
                }
                for (int j = 0; j < m_Cpus.Count; j++)
                {
                    for (int i = 0; i < _hwid.m_Cpus.Count; i++)
                    {
                        if (_hwid.m_Cpus[i] == m_Cpus[j])
                        {
                            matched++;
                            break;
                        }
                    }
                }
                // Integer division truncates. With 2 drives, 1 adapter and 1 CPU (total 4) and 3
                // of them found, the result is 300/4 = 75; with 2 of 3 found it is 66.
                return ((matched * 100) / total);
            }
            // An instance with no entries always scores 0.
            return 0;
        }

    }
}
