/*
 * Holds a button's Index, Name and Text, and the int constructor sets only Index.
 */
using System;

namespace MacroKbd
{
    public class stgsButton
    {
        public int Index;
        public string Name;
        public string Text;

        public stgsButton()
        {
        }
        public stgsButton(int i)
        {
            Index = i;
        }
    }


}
