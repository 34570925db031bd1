/*
 * Parses and rebuilds a license blob with three sections: a 2-byte little-endian length followed
 * by the signature, a 2-byte little-endian length followed by terms bytes passed to cTerms, and
 * any remaining bytes passed to cHwId.FromBinary. The string constructor decodes this layout from
 * Base64. SignedLicenseBlob writes the same layout back, and LicenseBlob writes it without the
 * signature section.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Management;
using System.Windows.Forms;
using System.Windows.Automation;
using System.Security.Cryptography;

namespace Licensing
{
    public class cLicenseBase
    {
        public cTerms m_LicenseTerms;
        public Byte[] m_Signature;
        public cHwId m_HwId;


        /// <summary>
        /// Invalid Base64 leaves the array empty, so every field stays null. Each later section is
        /// read only if the bytes before it fit, so a truncated blob can leave m_Signature set
        /// while m_LicenseTerms and m_HwId are null.
        /// </summary>
        public cLicenseBase(string _signedB64)
        {
            Byte[] signed = new Byte[0];
            try
            {
                signed = Convert.FromBase64String(_signedB64);
            }
            catch (Exception)
            {
            }
            if (signed.Length >= 2)
            {
                // The low byte comes first, so bytes 0x80 0x01 give 128 + 256 = 384.
                int l1 = signed[0] + 256 * signed[1];
                if (signed.Length >= (2 + l1))
                {
                    m_Signature = new Byte[l1];
                    Array.Copy(signed, 2, m_Signature, 0, l1);

                    if (signed.Length >= (2 + l1 + 2))
                    {
                        int l2 = signed[l1 + 2] + 256 * signed[l1 + 2 + 1];
                        if (signed.Length >= (2 + l1 + 2 + l2))
                        {
                            Byte[] terms = new Byte[l2];
                            Array.Copy(signed, 2 + l1 + 2, terms, 0, l2);
                            m_LicenseTerms = cTerms.FromBinary(terms);

                            // these are optional...for normal continuous license and hw, and possibly more devices ids
                            if (signed.Length > (2 + l1 + 2 + l2))
                            {
                                // Everything after the terms is taken as the hardware id, without
                                // a length prefix.
                                int lm = signed.Length - (2 + l1 + 2 + l2);
                                Byte[] machHw = new Byte[lm];
                                Array.Copy(signed, 2 + l1 + 2 + l2, machHw, 0, lm);
                                m_HwId = new cHwId();
                                m_HwId.FromBinary(machHw);
                            }
                        }
                    }
                }
            }
        }

        public cLicenseBase()
        {
        }


        /// <summary>
        /// Reads m_LicenseTerms, m_HwId and m_Signature, so all three must be set. Each length
        /// prefix keeps only the low 16 bits, matching the 2-byte lengths the constructor reads.
        /// </summary>
        public Byte[] SignedLicenseBlob
        {
            get
            {
                Byte[] t = m_LicenseTerms.ToBinary();
                Byte[] hw = m_HwId.ToBinary();
                Byte[] bytes = new Byte[t.Length + hw.Length + 2 + 2 + m_Signature.Length];

                bytes[0] = (Byte)(m_Signature.Length & 0xff);
                bytes[1] = (Byte)((m_Signature.Length >> 8) & 0xff);
                m_Signature.CopyTo(bytes, 2);

                int i = m_Signature.Length + 2;
                bytes[i] = (Byte)(t.Length & 0xff);
                bytes[i + 1] = (Byte)((t.Length >> 8) & 0xff);
                t.CopyTo(bytes, i + 2);

                hw.CopyTo(bytes, i + t.Length + 2);

                return bytes;
            }
        }

        /// <summary>
        /// Same as SignedLicenseBlob without the signature length and bytes, so the output begins
        /// with the terms length prefix.
        /// </summary>
        public Byte[] LicenseBlob
        {
            get
            {
                Byte[] t = m_LicenseTerms.ToBinary();
                Byte[] hw = m_HwId.ToBinary();
                Byte[] bytes = new Byte[t.Length + hw.Length + 2];

                bytes[0] = (Byte)(t.Length & 0xff);
                bytes[1] = (Byte)((t.Length >> 8) & 0xff);
                t.CopyTo(bytes, 2);
                hw.CopyTo(bytes, t.Length + 2);

                return bytes;
            }
        }


    }
}
