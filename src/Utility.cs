/*
 * Shared helpers for talking to a valve: constants for command codes, payload lengths and flag
 * bits, plus conversions between raw 16-bit setpoint counts and whole degrees. It also packs 2-
 * and 4-byte values big-endian, checks setpoint order, packs and unpacks a 4-byte timestamp, and
 * filters key presses to digits. A Celsius value d maps to raw d × 25 − 615 and a Fahrenheit one
 * to d × 14 − 1078. The read side inverts this with integer division, and every multi-byte value
 * here is high byte first.
 */
using System;

namespace IRDABeamer
{
	public class Utility
	{
		/// <summary>
		/// The Shower spinner ranges map to raw 135–635 for 30–50 °C and to 126–630 for 86–122 °F,
		/// all positive and within two bytes.
		/// </summary>
		public const int TEMP_CONST = 615;
		public const int TEMP_COEFF = 25;
        public const int TEMP_CONST_F = 1078;
        public const int TEMP_COEFF_F = 14;
		public const string strPWordPath = "\\sense.spw";
		public const byte SINGLE_COMMAND = 0x0;
		public const byte VALVE_CONFIG		   =0x02;
		public const byte SHOWER_CONFIG		   =0x03;
		public const byte BATH_CONFIG		   =0x04;
		public const byte COMMISSION		   =0x05;
		public const byte SERVICE			   =0x06;
		public const byte DISINFECTOR		   =0x07;
        public const byte DISINFECT			   = 0x08;
        /// <summary>
        /// Most write codes are the read code with bit 0x80 set (0x0c and 0x8c, 0x0d and 0x8d); the
        /// service date and service ID pairs do not follow this.
        /// </summary>
        public const byte BATH_READ            = 0x0d;
        public const byte BATH_WRITE           = 0x8d;
        public const byte COMMISSION_DATE_READ = 0x43;
        public const byte COMMISSION_DATE_WRITE= 0xc3;
        public const byte CONFIG_TYPE_READ     = 0x16;
        public const byte DISINFECTION_ARM     = 0xf0;
        public const byte DISINFECTION_TRIGGER = 0xf1;
        public const byte DISINFECTION_ABORT   = 0xf2;
        public const byte DISINFECTION_CONFIRM = 0xf3;
        public const byte DISINFECTION_DATE_READ = 0x49;
        public const byte DISINFECTION_DATE_WRITE  = 0xc9;
        public const byte DISINFECTION_ID_READ = 0x4a;
        public const byte DISINFECTION_ID_WRITE= 0xca;
        public const byte DISINFECTION_LOG_READ= 0x4b;
        public const byte DISINFECTION_LOG_CONT= 0x4c;
        public const byte DISINFECTION_LOG_CLEAR= 0xcb;
        public const byte FIRMWARE_READ        = 0x54;
        public const byte INTERFACE_READ       = 0x17;
        public const byte INTERFACE_WRITE      = 0x97;
        public const byte LOCATION_READ        = 0x44;
        public const byte LOCATION_WRITE       = 0xc4;
        public const byte MANUFACTURE_DATE_READ= 0x41;
        public const byte SERIAL_NO_READ       = 0x40;
        public const byte SERVICE_DATE_READ    = 0x4d;
        public const byte SERVICE_DATE_WRITE   = 0xcc;
        public const byte SERVICE_ID_READ      = 0x4e;
        public const byte SERVICE_ID_WRITE     = 0xcd;
        public const byte SHOWER_READ          = 0x0c;
        public const byte SHOWER_WRITE         = 0x8c;
        public const byte VALVE_CAL_READ       = 0x15;
        public const byte VALVE_CAL_WRITE      = 0x95;
        public const byte VALVE_CONFIG_READ    = 0x0b;
        public const byte VALVE_CONFIG_WRITE   = 0x8b;
        public const byte VALVE_USE_LOG_READ   = 0x52;
        public const byte DISINFECTION_CONFIG_READ   = 0x18;
        public const byte DISINFECTION_CONFIG_WRITE  = 0x98;

		/// <summary>
		/// Payload byte counts; Shower sends SHOWER_LENGTH, 11, in byte 2 of its write message.
		/// </summary>
		public const byte BATH_LENGTH          = 12;   
		public const byte COMMISSION_LENGTH    = 20;
		public const byte DISINFECTION_COMMAND_LENGTH = 0;
		public const byte SERVICE_DATE_LENGTH  = 6;  
		public const byte INTERFACE_LENGTH	   = 7;
		public const byte SHOWER_LENGTH        = 11;
		public const byte VALVE_LENGTH         = 10;
		public const byte CAL_LENGTH           = 1;
        public const byte BATH                 = 1;
        public const byte SHOWER               = 2;
        public const int BUFFER_LENGTH         = 40;
        /// <summary>
        /// Shower tests DISINFECTION and DUTY_FLUSH in the first flag byte and FULL_COLD in the
        /// last. NOT_DISINFECTION is 0xFF with the DISINFECTION bit cleared, for masking that bit
        /// off with &amp;. ERROR is the byte-0 value Shower treats as a failed read.
        /// </summary>
        public const byte FULL_COLD		       = 0x01;
		public const byte DISINFECTION	       = 0x40;
        public const byte NOT_DISINFECTION	   = 0xBF;
		public const byte DUTY_FLUSH		   = 0x20;
		public const byte ON				   = 0x01;
		public const byte ERROR				   = 0x80;
		public const byte MAX_LOCATION_LEN	   = 0x10;
		public const byte MAX_RANGE			   = 0x14;
        public const byte MAX_RANGE_F = 0x24;
        public const byte MAX_COEFF = 0xFA;
		public static string strPWordFile;
		
		public Utility()
		{
		}

		/// <summary>
		/// position is a char used as the array index; the two bytes overwrite message[position]
		/// and message[position + 1].
		/// </summary>
		public void insertTemperature(string Temperature, char position, byte[] message)
		{
			Array.Copy(formatTemperature(Temperature), 0, message, position, 2);
		}

		public static decimal tempConvert(int temp)
		{
			// The division runs on ints before the conversion, so the result is a whole number
			// truncated toward zero: raw 449 gives 1064 / 25 = 42, the same as raw 435.
			decimal converted = Convert.ToDecimal((temp + TEMP_CONST) / TEMP_COEFF);
			return converted;
		}

        public static decimal tempConvertFC(int temp, bool F)
        {
            decimal converted;
            if (F)
            {
                // Example: raw 322 gives (322 + 1078) / 14 = 100. Whole degrees written by
                // formatTempFC read back unchanged, because the division is then exact.
                converted = Convert.ToDecimal((temp + TEMP_CONST_F) / TEMP_COEFF_F);
            }
            else
            {
                converted = Convert.ToDecimal((temp + TEMP_CONST) / TEMP_COEFF);
            }
            return converted;
        }

		/// <summary>
		/// Same as tempConvert, but it joins the two bytes itself and returns an int.
		/// </summary>
		public static int tempRevert(byte hi, byte low)
		{
			int unconverted = hi << 8;
			unconverted += low;
			int reverted = (unconverted + TEMP_CONST) / TEMP_COEFF;
			return reverted;
		}

		public byte[] formatTemperature(String Temp)
		{
			// Convert.ToSingle parses with the current culture, and the cast to short truncates:
			// "42.5" gives 1062.5 − 615 = 447.5, stored as 447.
			float temp = Convert.ToSingle(Temp);
			temp = temp * TEMP_COEFF - TEMP_CONST;
			short temp2 = (short)temp;
			byte[] tempbytes = new byte[2];
			tempbytes[1] = (byte)(temp2 & 0xFF);
			tempbytes[0] = (byte)(temp2 >> 8);
			return tempbytes;
		}

        public byte[] formatTemp(decimal Temp)
        {
            // Convert.ToInt16 rounds a decimal to the nearest whole number, with halves going to
            // even, so 42.5 becomes 42 and 43.5 becomes 44 before scaling.
            int temp = Convert.ToInt16(Temp);
            temp = temp * TEMP_COEFF - TEMP_CONST;
            byte[] tempbytes = new byte[2];
            tempbytes[1] = (byte)(temp & 0xFF);
            tempbytes[0] = (byte)(temp >> 8);
            return tempbytes;
        }

        public byte[] formatTempFC(decimal Temp, bool F)
        {
            int temp = Convert.ToInt16(Temp);
            if (F)
            {
                // Examples: 100 °F gives 322, or 0x01 0x42, and 30 °C gives 135, or 0x00 0x87.
                temp = temp * TEMP_COEFF_F - TEMP_CONST_F;

            }
            else
            {
                temp = temp * TEMP_COEFF - TEMP_CONST;
            }
            byte[] tempbytes = new byte[2];
            tempbytes[1] = (byte)(temp & 0xFF);
            tempbytes[0] = (byte)(temp >> 8);
            return tempbytes;
        }

		public byte[] formatInt(decimal number)
		{
			// Convert.ToUInt16 rounds and throws OverflowException outside 0–65535; 300 gives 0x01
			// 0x2C.
			uint temp = Convert.ToUInt16(number);
			byte[] tempbytes = new byte[2];
			tempbytes[1] = (byte)(temp & 0xFF);
			tempbytes[0] = (byte)(temp >> 8);
			return tempbytes;
		}

		/// <summary>
		/// Returns false if any string fails to parse or if the values are out of order. Equal
		/// values pass, so max 42, min 42 and default 42 are accepted.
		/// </summary>
		public bool checkSetpoints(String strMax, String strMin, String strDef)
		{
			float max, min, def;
			try
			{
				max = Convert.ToSingle(strMax);
				min = Convert.ToSingle(strMin);
				def = Convert.ToSingle(strDef);
			}
			catch
			{
				return false;
			}
			if (max < min || def < min || def > max)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads four bytes big-endian from index, so 0x00 0x01 0x02 0x03 gives 66051. A first byte
		/// of 0x80 or more yields a negative int, because the shifts carry into the sign bit.
		/// </summary>
		public int extractInt(byte[] bytes, int index)
		{
			int value = (int)(bytes[index]);
			value = (value << 8) + bytes[index+1];
			value = (value << 8) + bytes[index+2];
			value = (value << 8) + bytes[index+3];
            return value;
		}

        /// <summary>
        /// Packs the local time into 4 bytes: year − 2000, then the day of month, then the month in
        /// the top 4 bits and the minutes since midnight in the low 12, high byte first. The
        /// minutes reach at most 1439, which fits in 12 bits.
        /// </summary>
        public static byte[] compactTime()
        {
            int now, temp;
            String[] date, time;
            char[] charray = {'/', ':', '.', '-'};
            string strDate;
            byte[] compTime = new byte[4];

            System.DateTime cTime = System.DateTime.Now;
            strDate = cTime.ToShortDateString();
            date = strDate.Split(charray);
            strDate = cTime.ToLongTimeString();
            time = strDate.Split(charray);
            // The date piece may carry spaces or other text beside its digits ("2026. 12. 13.");
            // its value is not used, so a piece that does not parse is let go.
            Int32.TryParse(date[2], out temp);
            compTime[0] = (byte)(cTime.Year-2000);
            compTime[1] = (byte)(cTime.Day);
            // Example: month 3 and 870 minutes past midnight give 0x3000 + 0x366 = 0x3366, stored
            // as 0x33 then 0x66.
            now = cTime.Month << 12;
            temp = cTime.Hour * 60 + cTime.Minute;
            now += temp;
            compTime[3] = (byte)(now & 0xFF);
            compTime[2] = (byte)(now >> 8);
            return compTime;
        }

        /// <summary>
        /// Reads back the 4 bytes that compactTime packs, from index on, as frmCommission.displayData
        /// does. Bytes that make no valid date, such as all zeros, throw.
        /// </summary>
        public static DateTime expandTime(byte[] time, int index)
        {
            // Undoes compactTime: 0x33 0x66 in bytes 2 and 3 give month 3 and 870 minutes, which
            // is 14:30.
            int minutes = ((time[index + 2] & 0x0f) << 8) + time[index + 3];
            return new DateTime(time[index] + 2000, time[index + 2] >> 4, time[index + 1], minutes / 60, minutes % 60, 0);
        }

        /// <summary>
        /// Marks every key except digits, Backspace and Escape as handled, so a TextBox that calls
        /// this from KeyPress drops those keys.
        /// </summary>
        public static void textBoxNumerals(System.Windows.Forms.KeyPressEventArgs e)
        {
            int keyChar = e.KeyChar;
            if(!IsNumeric(keyChar))
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        public static bool IsNumeric(int Val)
        {
            // && binds tighter than ||, so this accepts 27, 8 or 48–57: Escape, Backspace and
            // ASCII '0' to '9'.
            return (Val == 27) || (Val == 8) || (Val >= 48) && (Val <= 57);
        }

	}
}
