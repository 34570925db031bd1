using System;

namespace Licensing
{
    //------------
    // license terms, carried in the blob as their bytes
    //------------
    public class cTerms
    {
        public Byte[] m_Terms;

        public static cTerms FromBinary(Byte[] bytes)
        {
            cTerms t = new cTerms();
            t.m_Terms = bytes;
            return t;
        }

        public Byte[] ToBinary()
        {
            return m_Terms;
        }
    }
}
