using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Intel.Ixterix.RstInterop
{
    /// <summary>
    /// The 512 bytes of a disk's ATA IDENTIFY DEVICE data. Its strings are space padded and hold
    /// two characters a word with the bytes of each word swapped: the serial number is words 10-19,
    /// the model number words 27-46.
    /// </summary>
    public struct IdentifyData
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        private byte[] data;

        public string SerialNumber
        {
            get { return GetText(20, 20); }
            set { SetText(20, 20, value); }
        }

        public string ModelNumber
        {
            get { return GetText(54, 40); }
            set { SetText(54, 40, value); }
        }

        private string GetText(int offset, int length)
        {
            byte[] text = new byte[length];
            for (int i = 0; i < length; i++)
            {
                text[i] = data[offset + (i ^ 1)];
            }

            return Encoding.ASCII.GetString(text).Trim(' ', '\0');
        }

        private void SetText(int offset, int length, string value)
        {
            if (data == null)
            {
                data = new byte[512];
            }

            byte[] text = Encoding.ASCII.GetBytes((value ?? String.Empty).PadRight(length).Substring(0, length));
            for (int i = 0; i < length; i++)
            {
                data[offset + (i ^ 1)] = text[i];
            }
        }
    }
}
