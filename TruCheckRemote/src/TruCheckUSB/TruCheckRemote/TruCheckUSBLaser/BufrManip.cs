/*
 * Moves strings and single bytes between byte buffers and C# values. Each call works at a
 * caller-owned index that it advances and adds every byte it moves to a caller-owned running
 * checksum, so calls can be chained over one buffer. Strings are written with a trailing 0 but
 * read back by an explicit length, and the readers do not consume that 0.
 */
using System;
using CyUSB;

using TruCheckUSB.TruCheckAPI.TruCheckAPI_Core;
using TruCheckUSB.TruCheckRemote;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
    class BufrManip
    {
        /// <summary>
        /// Writes each character as one byte at pBytes[*indx], then a 0 that is not added to the
        /// checksum. Example: "AB" at *indx 5 fills bytes 5..7 with 65, 66, 0, leaves *indx at 8
        /// and adds 131. Convert.ToByte throws OverflowException for characters above 255.
        /// </summary>
        public unsafe bool mToBytes(string hStr_var, byte* pBytes, int* indx, int* checksum)
        {
            bool retVal = false;
            int i = 0;
            int j = 1;
            while (pBytes != null && hStr_var != null)
            {
                i = 0;
                if (0 < hStr_var.Length)
                {
                        do
                        {
                            *(pBytes + *indx) = Convert.ToByte(hStr_var[i]);
                            *checksum += *(pBytes + *indx);
                            (*indx)++;
                            i++;
                        }
                        while (i < hStr_var.Length);
                }
                *(pBytes + *indx) = 0;
                (*indx)++;
                j -= 1;
                if (j == 0) break;
            }

            if (i == hStr_var.Length)
            { retVal = true; }
            return retVal;
        }

        /// <summary>
        /// Appends str_len bytes from hBytes[*indx] to *str_val as characters, keeping any text
        /// already there, and advances *indx by str_len. A str_len of 0 reads nothing and returns
        /// true.
        /// </summary>
        public unsafe bool mFromBytes(byte[] hBytes, string* str_val, int str_len, int* indx, int* checksum)
        {
            bool retVal = false;
            int j;
            int rx = 0;
            int lp = 1;
            while (hBytes != null)
            {
                rx = 0;
                if (0 < str_len)
                {
                    j = str_len;
                    rx = str_len;
                    do
                    {
                        *checksum += hBytes[*indx];
                        byte temp;
                        temp = hBytes[(*indx)++];
                        *str_val = *str_val + Convert.ToChar(temp);
                        j -= 1;
                    } while (j > 0);
                }
                lp -= 1;
                if (lp == 0) break;
            }
            if (rx == str_len)
            { retVal = true; }
            return retVal;
        }

        /// <summary>
        /// Copies one byte into *byte_val, advances *indx by one and adds the byte to *checksum; it
        /// returns false only for a null array.
        /// </summary>
        public unsafe bool mFromBytes(byte[] hBytes, byte* byte_val, int* indx, int* checksum)
        {
            bool retVal = false;
            int lp = 1;
            while (hBytes != null)
            {
                *checksum += hBytes[*indx];
                *byte_val = hBytes[*indx];
                (*indx)++;
                retVal = true;
                lp -= 1;
                if (lp == 0) break;
            }
            return retVal;
        }


        /// <summary>
        /// Pointer form of the string reader above; nothing bounds *indx + str_len.
        /// </summary>
        public unsafe bool mFromBytes(byte* pBytes, string* str_val, int str_len, int* indx, int* checksum)
        {
            bool retVal = false;
            int j;
            int rx = 0;
            int lp = 1;
            while (pBytes != null)
            {
                rx = 0;
                if (0 < str_len)
                {
                    j = str_len;
                    rx = str_len;
                    do
                    {
                        *checksum += *(pBytes + *indx);
                        byte temp;
                        temp = *(pBytes + (*indx)++);
                        *str_val = *str_val + Convert.ToChar(temp);
                        j -= 1;
                    } while (j > 0);
                }
                lp -= 1;
                if (lp == 0) break;
            }
            if (rx == str_len)
            { retVal = true; }
            return retVal;
        }


        public BufrManip()
        {
        }



    }
}
