/*
 * Validates a dash-separated hex key against the Name, Parameter1, Parameter2 and UniqueID set
 * beforehand, and unpacks the key's type and eight flag bits. Callers assign those properties and
 * ID, then call Check. Check strips dashes, decodes the hex digits, compares an optional date with
 * the build date, and compares a checksum of the name and parameters with the key's first eight
 * digits. Check rewrites ID, Type and the flag fields as it goes, so after a failed call they may
 * hold partial results. Any parse or range error inside the decode ends in false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Bytescout.BarCode.Internal
{
    internal class CompatibilityChecker
    {
		#region Members and Constructor

        /// <summary>
        /// Holds the flag byte decoded from key positions 9-10; bit n feeds BooleanParameter(n+1).
        /// </summary>
        private byte m_booleanParameters = 0;

        public bool BooleanParameter1 = false;
        public bool BooleanParameter2 = false;
        public bool BooleanParameter3 = false;
        public bool BooleanParameter4 = false;
        public bool BooleanParameter5 = false;
        public bool BooleanParameter6 = false;
        public bool BooleanParameter7 = false;
        public bool BooleanParameter8 = false;
        
        private byte m_Type = 0;

        private string m_parameter1 = null;
        private string m_parameter2 = null;
        private string m_Name = null;
        private short m_UniqueID = 0;

        /// <summary>
        /// Check replaces this with the key minus its dashes, so reading ID afterwards gives that
        /// form.
        /// </summary>
        private string m_rk = null;	//string key (encrypted)

        #endregion

		#region Properties

        public byte Type
        {
            get
            {
                return this.m_Type;
            }
            set
            {
                // Values above 15 clamp to 15, so 20 becomes 15, matching the single hex digit the
                // key stores; Check writes m_Type directly and bypasses this.
                if (value < 16)
                {
                    this.m_Type = value;
                }
                else
                {
                    this.m_Type = 15;
                }
            }
        }
        
        public string Parameter1
        {
            get
            {
                return this.m_parameter1;
            }
            set
            {
                this.m_parameter1 = value;
            }
        }

        public string Parameter2
        {
            get
            {
                return this.m_parameter2;
            }
            set
            {
                this.m_parameter2 = value;
            }
        }


        public string Name
        {
            get
            {
                return this.m_Name;
            }
            set
            {
                this.m_Name = value;
            }
        }

        public short UniqueID
        {
            get
            {
                return this.m_UniqueID;
            }
            set
            {
                this.m_UniqueID = value;
            }
        }

        public string ID
        {
            get
            {
                return m_rk;
            }
            set
            {
                m_rk = value;
            }
        }

        #endregion

        public bool Check()
        {
            bool bTmp = false;
            string s;

            //check length of string
            //
            if (this.m_rk == null || (this.m_rk.Length != 23 && this.m_rk.Length != 33))	//must be 23 chars or 33 chars
            {
                return false;
            }

            //decrypt
            //
            string key = this.m_rk;
            // Rebuilt below from the local copy without dashes; an exception partway leaves it
            // partly built.
            this.m_rk = "";	//clear string key

            try
            {
                //remove '-'
                int i;
                for (i = 0; i < key.Length; i++)
                {
                    if (key[i] != '-')
                    {
                        this.m_rk += key[i];
                    }
                }

                // This is the length without dashes, and only a length of 27 enables the date
                // check below.
                int iLength = this.m_rk.Length;

                //last 4 hex
                //
                s = m_rk.Substring(m_rk.Length - 4, 4);

                // key now holds the encoded digits, while s holds the trailing four hex
                // characters.
                key = m_rk.Substring(0, m_rk.Length - 4);

                //decrypt
                //
                i = 0;
                while (i < key.Length)
                {
                    int j;
                    for (j = 0; j < s.Length; j++)
                    {
                        int int1 = int.Parse(key[i].ToString(), NumberStyles.HexNumber);
                        int int2 = int.Parse(s[j].ToString(), NumberStyles.HexNumber);
                        // s is overwritten with the one-digit result, so the inner loop ends after
                        // one pass and each next digit is XORed with the digit just decoded; the
                        // first digit uses the first trailing character.
                        s = System.String.Format("{0:x1}", int1 ^ int2);	//xor key

                        key = key.Remove(i, 1);
                        key = key.Insert(i, s);

                        i++;
                        if (i >= key.Length) break;
                    }
                }

                // Decoded layout is 0-7 checksum, 8 type, 9-10 flags, 11-14 unique ID and 15-22
                // date; a decoded key shorter than 15 throws here and Check returns false.
                s = key.Substring(11, 4);

                //check date
                if (iLength == 27)
                {
                    DateTime dtTemp1 = DateTime.ParseExact(key.Substring(15, 8), "ddMMyyyy", CultureInfo.InvariantCulture);
                    DateTime dtTemp2 = DateTime.ParseExact(BuildInformation.Constants.BUILD_DATE, "ddMMyyyy", CultureInfo.InvariantCulture);

                    // A date before the build date fails the check, while a later date that has
                    // already passed only warns and continues.
                    if (dtTemp1 < dtTemp2)
                    {
                        System.Diagnostics.Trace.WriteLine(
                            "Bytescout BarCode SDK for .NET".ToUpper() + ": WARNING, YOUR SUBSCRIPTION TO SUPPORT AND UPDATES HAS EXPIRED. PLEASE CONSIDER RENEWING THE SUBSCRIPTION.");

                        return false;
                    }
                    else if (dtTemp1 < DateTime.Now)
                    {
                        System.Diagnostics.Trace.WriteLine(
                            "WARNING: YOUR VERSION OF " +
                            "Bytescout BarCode SDK for .NET".ToUpper() + 
                        " IS OUTDATED! IT IS HIGHLY RECOMMENDED TO UPGRADE TO THE LATEST UP TO DATE VERSION. VISIT WWW.BYTESCOUT.EXAMPLE FOR MORE INFORMATION.");
                    }
                }

                //unique ID
                //
                int tmp = int.Parse(s[0].ToString(), NumberStyles.HexNumber) * 256 * 16;
                // The four hex digits are read most significant first, so "01A3" gives 256 + 160 +
                // 3 = 419.
                tmp += int.Parse(s[1].ToString(), NumberStyles.HexNumber) * 256;
                tmp += int.Parse(s[2].ToString(), NumberStyles.HexNumber) * 16;
                tmp += int.Parse(s[3].ToString(), NumberStyles.HexNumber);

                //boolean flags
                //
                s = key.Substring(9, 2);
                this.m_booleanParameters = (byte)(int.Parse(s[0].ToString(), NumberStyles.HexNumber) * 16);
                this.m_booleanParameters += (byte)(int.Parse(s[1].ToString(), NumberStyles.HexNumber));
                // For example "A5" is 165, with bits 7, 5, 2 and 0 set, which turns on flags 8, 6,
                // 3 and 1.
                this.BooleanParameter8 = ((this.m_booleanParameters >> 7) & 0x1) == 1;
                this.BooleanParameter7 = ((this.m_booleanParameters >> 6) & 0x1) == 1;
                this.BooleanParameter6 = ((this.m_booleanParameters >> 5) & 0x1) == 1;
                this.BooleanParameter5 = ((this.m_booleanParameters >> 4) & 0x1) == 1;
                this.BooleanParameter4 = ((this.m_booleanParameters >> 3) & 0x1) == 1;
                this.BooleanParameter3 = ((this.m_booleanParameters >> 2) & 0x1) == 1;
                this.BooleanParameter2 = ((this.m_booleanParameters >> 1) & 0x1) == 1;
                this.BooleanParameter1 = ((this.m_booleanParameters >> 0) & 0x1) == 1;

                //type
                //
                s = key.Substring(8, 1);
                this.m_Type = (byte)int.Parse(s[0].ToString(), NumberStyles.HexNumber);

                /* create CRC to compare created one with a key */

                string buffer;
                uint dwCrc = 0;
                string sCrc;

                //
                // do CRC for name and both parameters
                //

                buffer = this.m_Name + this.m_parameter1 + this.m_parameter2;
                // Characters with code 32 or below (space and control characters) are dropped, so
                // whitespace in the name or parameters doesn't change the checksum; null strings
                // concatenate as empty.
                s = "";
                for (i = 0; i < buffer.Length; i++)
                {
                    if (buffer[i] > 32)
                    {
                        s += buffer[i];
                    }
                }


                crc32 crc32 = new crc32();
                dwCrc = (uint)crc32.CRC(s);

                // Zero-padded to eight digits so it lines up with the key's first eight
                // characters.
                sCrc = System.String.Format("{0:x8}", dwCrc);

                key = key.Remove(8, key.Length - 8);

                key = key.ToUpper();
                sCrc = sCrc.ToUpper();

                // Both must match; flags and type are already set even when this yields false.
                bTmp = (sCrc == key) && tmp == m_UniqueID;
            }
            catch
            {
                // Catches non-hex characters, unparseable dates and keys too short for the
                // substrings above.
                return false;
            }

            return bTmp;
        }
    }

}
