/*
 * Edits a valve's duty-flush settings: two flag bits, a wait time, a flush duration and a flush
 * temperature. The constructor localizes the labels and picks Fahrenheit or Celsius from the
 * current culture. It then fills the controls with fillBoxes from the settings cached in
 * Form1.volatileValveData. Read asks the device for fresh settings through a new Form1 and refills
 * the controls. Write packs the controls into a frame, sends it, and replaces the cache when the
 * send succeeds. Every control change sets dirtyData, which the Closing handler checks so it can
 * offer a save before the form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace IRDABeamer
{
	public class Valve : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnRead;
		private System.Windows.Forms.Button btnWrite;
		private System.Windows.Forms.CheckBox chkDisinfect;
		private System.Windows.Forms.CheckBox chkDutyFlush;
		private System.Windows.Forms.Label lblFlushTemp;
		private System.Windows.Forms.Label lblFlushDuration;
		private System.Windows.Forms.Label lblFlushPeriod;
		private System.Windows.Forms.NumericUpDown nmrFlushTemp;
		private System.Windows.Forms.NumericUpDown nmrFlushDuration;
		private System.Windows.Forms.NumericUpDown nmrFlushWait;
		private System.Windows.Forms.Label lblValve;
		private System.Windows.Forms.TextBox txtSending;
		private System.Windows.Forms.Label lblOptions;
		#region private fields
		private const byte SINGLE_POINT = 0x01;
		private const int DATA_LENGTH = 10;
		/// <summary>
		/// Cached settings in the layout fillBoxes reads; byte [1] is never edited here, and Write
		/// sends it back unchanged.
		/// </summary>
		private byte[] valveData;
		private byte[] location;
		private string strLocation;
		private string lang;
		/// <summary>
		/// Set once in the constructor and passed to the Utility temperature conversions in both
		/// fillBoxes and Write.
		/// </summary>
		private bool tempScale;	// F scale / C scale
		private bool dirtyData;	// gets set when data in boxes changes
		private System.Windows.Forms.Label lblDutyFlush;
		private System.Windows.Forms.Label lblWaitDays;
		private System.Windows.Forms.NumericUpDown nmrWaitDays;
		private System.Windows.Forms.Label lblWaitTime;
		#endregion

		public Valve()
		{
			InitializeComponent();

					
			// localizes the strings on the form
			System.Resources.ResourceManager rm = new System.Resources.ResourceManager("IrDABeamer.WinFormStrings",
				typeof(Valve).Assembly);
			this.lblValve.Text = rm.GetString("strValve");
			this.lblOptions.Text = rm.GetString("strOption");
			this.lblFlushDuration.Text = rm.GetString("strDtyDuration");
			this.lblFlushPeriod.Text = rm.GetString("strDutyWait");
			this.lblDutyFlush.Text = rm.GetString("strDutyFlush");
			this.lblWaitDays.Text = rm.GetString("strWaitTimeDays");
			this.lblWaitTime.Text = rm.GetString("strWaitTime");
			this.chkDisinfect.Text = rm.GetString("strDisinfection");
			this.chkDutyFlush.Text = rm.GetString("strDutyFlush");
			this.lblWaitDays.Text = rm.GetString("strWaitTimeDays");
			this.lblFlushDuration.Text = rm.GetString("strDuration");
            this.btnRead.Text = rm.GetString("strRead");
            this.btnWrite.Text = rm.GetString("strWrite");
			// these strings need to be determined by Temp Scale (C or F):
			lang = System.Globalization.CultureInfo.CurrentCulture.Name;
			// Only the en-US culture uses Fahrenheit; 86 to 122 is the designer's Celsius range of
			// 30 to 50 converted, and the default moves to the top of it.
			if (lang == "en-US")		// F scale
			{
				this.lblFlushTemp.Text = rm.GetString("strDutyTempF");
				this.nmrFlushTemp.Maximum = (decimal)122.0;
				this.nmrFlushTemp.Minimum = (decimal)86.0;
				this.nmrFlushTemp.Value = (decimal)122.0;
				tempScale = true;
			}
			else		// C scale
			{
				this.lblFlushTemp.Text = rm.GetString("strDutyTemp");
				tempScale = false;
			}
			this.Text = Form1.strLocation; // set title to LocationID
			valveData = Form1.volatileValveData;
			location = Form1.locality;
			fillBoxes(valveData);

			// Collects the location ID one character at a time until a zero byte or 16 characters;
			// strLocation starts as null, which += treats as empty.
			for (int i = 0; location[i] != (byte)0x00 && i < 16; i++)
				strLocation += Convert.ToChar(location[i]);
			// fillBoxes sets Checked and Value, which fires the change handlers and sets
			// dirtyData; resetting it here keeps an untouched form from prompting on close.
			dirtyData = false;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.lblFlushTemp = new System.Windows.Forms.Label();
			this.chkDisinfect = new System.Windows.Forms.CheckBox();
			this.chkDutyFlush = new System.Windows.Forms.CheckBox();
			this.lblOptions = new System.Windows.Forms.Label();
			this.btnRead = new System.Windows.Forms.Button();
			this.btnWrite = new System.Windows.Forms.Button();
			this.lblFlushDuration = new System.Windows.Forms.Label();
			this.lblFlushPeriod = new System.Windows.Forms.Label();
			this.nmrFlushTemp = new System.Windows.Forms.NumericUpDown();
			this.nmrFlushDuration = new System.Windows.Forms.NumericUpDown();
			this.nmrFlushWait = new System.Windows.Forms.NumericUpDown();
			this.lblValve = new System.Windows.Forms.Label();
			this.txtSending = new System.Windows.Forms.TextBox();
			this.lblDutyFlush = new System.Windows.Forms.Label();
			this.nmrWaitDays = new System.Windows.Forms.NumericUpDown();
			this.lblWaitDays = new System.Windows.Forms.Label();
			this.lblWaitTime = new System.Windows.Forms.Label();
			// 
			// lblFlushTemp
			// 
			this.lblFlushTemp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblFlushTemp.Location = new System.Drawing.Point(24, 48);
			this.lblFlushTemp.Size = new System.Drawing.Size(80, 16);
			this.lblFlushTemp.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// chkDisinfect
			// 
			this.chkDisinfect.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.chkDisinfect.Location = new System.Drawing.Point(72, 168);
			this.chkDisinfect.Size = new System.Drawing.Size(104, 24);
			this.chkDisinfect.CheckStateChanged += new System.EventHandler(this.chkDisinfect_CheckStateChanged);
			// 
			// chkDutyFlush
			// 
			this.chkDutyFlush.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.chkDutyFlush.Location = new System.Drawing.Point(72, 192);
			this.chkDutyFlush.Size = new System.Drawing.Size(152, 24);
			this.chkDutyFlush.CheckStateChanged += new System.EventHandler(this.chkDisinfect_CheckStateChanged);
			// 
			// lblOptions
			// 
			this.lblOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblOptions.Location = new System.Drawing.Point(73, 152);
			this.lblOptions.Size = new System.Drawing.Size(88, 16);
			// 
			// btnRead
			// 
			this.btnRead.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnRead.Location = new System.Drawing.Point(40, 256);
			this.btnRead.Size = new System.Drawing.Size(64, 24);
			this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
			// 
			// btnWrite
			// 
			this.btnWrite.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnWrite.Location = new System.Drawing.Point(136, 256);
			this.btnWrite.Size = new System.Drawing.Size(64, 24);
			this.btnWrite.Click += new System.EventHandler(this.btnWrite_Click);
			// 
			// lblFlushDuration
			// 
			this.lblFlushDuration.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblFlushDuration.Location = new System.Drawing.Point(112, 48);
			this.lblFlushDuration.Size = new System.Drawing.Size(104, 16);
			this.lblFlushDuration.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblFlushPeriod
			// 
			this.lblFlushPeriod.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblFlushPeriod.Location = new System.Drawing.Point(128, 104);
			this.lblFlushPeriod.Size = new System.Drawing.Size(56, 16);
			this.lblFlushPeriod.Text = "(hours)";
			this.lblFlushPeriod.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// nmrFlushTemp
			// 
			this.nmrFlushTemp.Location = new System.Drawing.Point(32, 64);
			this.nmrFlushTemp.Maximum = new System.Decimal(new int[] {
																		  50,
																		  0,
																		  0,
																		  0});
			this.nmrFlushTemp.Minimum = new System.Decimal(new int[] {
																		  30,
																		  0,
																		  0,
																		  0});
			this.nmrFlushTemp.Size = new System.Drawing.Size(56, 20);
			this.nmrFlushTemp.Value = new System.Decimal(new int[] {
																	   30,
																	   0,
																	   0,
																	   0});
			this.nmrFlushTemp.ValueChanged += new System.EventHandler(this.nmrFlushTemp_ValueChanged);
			// 
			// nmrFlushDuration
			// 
			this.nmrFlushDuration.Location = new System.Drawing.Point(144, 64);
			this.nmrFlushDuration.Maximum = new System.Decimal(new int[] {
																			 59,
																			 0,
																			 0,
																			 0});
			this.nmrFlushDuration.Minimum = new System.Decimal(new int[] {
																			 1,
																			 0,
																			 0,
																			 0});
			this.nmrFlushDuration.Size = new System.Drawing.Size(52, 20);
			this.nmrFlushDuration.Value = new System.Decimal(new int[] {
																		   1,
																		   0,
																		   0,
																		   0});
			this.nmrFlushDuration.ValueChanged += new System.EventHandler(this.nmrFlushDuration_ValueChanged);
			// 
			// nmrFlushWait
			// 
			this.nmrFlushWait.Location = new System.Drawing.Point(128, 120);
			this.nmrFlushWait.Maximum = new System.Decimal(new int[] {
																		 23,
																		 0,
																		 0,
																		 0});
			this.nmrFlushWait.Size = new System.Drawing.Size(48, 20);
			this.nmrFlushWait.Value = new System.Decimal(new int[] {
																	   12,
																	   0,
																	   0,
																	   0});
			this.nmrFlushWait.ValueChanged += new System.EventHandler(this.nmrFlushWait_ValueChanged);
			// 
			// lblValve
			// 
			this.lblValve.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold);
			this.lblValve.Location = new System.Drawing.Point(8, 0);
			this.lblValve.Size = new System.Drawing.Size(224, 24);
			this.lblValve.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// txtSending
			// 
			this.txtSending.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.txtSending.Location = new System.Drawing.Point(88, 224);
			this.txtSending.Size = new System.Drawing.Size(66, 20);
			this.txtSending.Text = "";
			// 
			// lblDutyFlush
			// 
			this.lblDutyFlush.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.lblDutyFlush.Location = new System.Drawing.Point(0, 24);
			this.lblDutyFlush.Size = new System.Drawing.Size(232, 20);
			this.lblDutyFlush.Text = "Zwangsspulung";
			this.lblDutyFlush.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// nmrWaitDays
			// 
			this.nmrWaitDays.Location = new System.Drawing.Point(64, 120);
			this.nmrWaitDays.Maximum = new System.Decimal(new int[] {
																		40,
																		0,
																		0,
																		0});
			this.nmrWaitDays.Size = new System.Drawing.Size(48, 20);
			this.nmrWaitDays.ValueChanged += new System.EventHandler(this.nmrWaitDays_ValueChanged);
			// 
			// lblWaitDays
			// 
			this.lblWaitDays.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblWaitDays.Location = new System.Drawing.Point(64, 104);
			this.lblWaitDays.Size = new System.Drawing.Size(48, 16);
			this.lblWaitDays.Text = "(Days)";
			this.lblWaitDays.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblWaitTime
			// 
			this.lblWaitTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblWaitTime.Location = new System.Drawing.Point(72, 88);
			this.lblWaitTime.Size = new System.Drawing.Size(100, 16);
			this.lblWaitTime.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// Valve
			// 
			this.ClientSize = new System.Drawing.Size(234, 288);
			this.Controls.Add(this.lblWaitTime);
			this.Controls.Add(this.lblWaitDays);
			this.Controls.Add(this.nmrWaitDays);
			this.Controls.Add(this.lblDutyFlush);
			this.Controls.Add(this.txtSending);
			this.Controls.Add(this.lblValve);
			this.Controls.Add(this.nmrFlushWait);
			this.Controls.Add(this.nmrFlushDuration);
			this.Controls.Add(this.nmrFlushTemp);
			this.Controls.Add(this.lblFlushPeriod);
			this.Controls.Add(this.lblFlushDuration);
			this.Controls.Add(this.btnWrite);
			this.Controls.Add(this.btnRead);
			this.Controls.Add(this.lblOptions);
			this.Controls.Add(this.chkDutyFlush);
			this.Controls.Add(this.chkDisinfect);
			this.Controls.Add(this.lblFlushTemp);
			this.Text = "Valve";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Valve_Closing);
			this.Load += new System.EventHandler(this.Valve_Load);
		}

		// reads the data
		private void btnRead_Click(object sender, System.EventArgs e)
		{
			System.Resources.ResourceManager rm = new System.Resources.ResourceManager("IrDABeamer.WinFormStrings",
				typeof(Form1).Assembly);

			txtSending.Text = rm.GetString("strReading");
			strLocation = ""; // clear the location string so we can tell when we succeed
			byte[] temp = new byte[40];
			// A fresh Form1 carries out the exchange, and getSuccess is read from that same
			// instance after fetchData returns.
			Form1 read = new Form1();
			temp = read.fetchData(0x02, 0x0B);
			if (!read.getSuccess() || temp[0] == 0x80) // Error Message returned
			{
				txtSending.Text = rm.GetString("strFail");
			}
			else
			{
				// The reply begins with the settings in the layout fillBoxes expects, so it is
				// passed in whole.
				fillBoxes(temp);
				// The location ID follows the DATA_LENGTH settings bytes in the reply and ends at
				// a zero byte, at most 16 characters.
				for (int i = DATA_LENGTH; temp[i] != 0x00 && i < DATA_LENGTH + 16; i++)
					strLocation += Convert.ToChar(temp[i]);
				txtSending.Text = "OK";
				// Cleared after fillBoxes, whose control updates set it through the change
				// handlers.
				dirtyData = false;
			}
		}

		// writes the data
		private void btnWrite_Click(object sender, System.EventArgs e)
		{
			System.Resources.ResourceManager rm = new System.Resources.ResourceManager("IrDABeamer.WinFormStrings",
				typeof(Form1).Assembly);
			Utility utility = new Utility();
			txtSending.Text = rm.GetString("strWriting");
			
			byte[] temp = new byte[40];
			
			temp[0] = 0x02; // This is always the same for local (valve-specific) writes
			temp[1] = 0x8B;	// This is always the same for local (valve-specific) writes
			// Counts the settings bytes at indexes 3 through 12 that follow this three-byte
			// header.
			temp[2] = DATA_LENGTH;
			temp[3] = SINGLE_POINT; // always SINGLE_POINT so far as I know
			// Bit 0x20 marks duty flush and 0x40 disinfection, the same bits fillBoxes tests.
			if (chkDutyFlush.Checked)
				temp[3] |= 0x20;
			if (chkDisinfect.Checked)
				temp[3] |= 0x40;
			// the final significant bit is preserved
			temp[4] = valveData[1];
			// Two byte representation of time (minutes)
			Array.Copy(utility.formatInt((nmrWaitDays.Value * 24 + nmrFlushWait.Value) * 60), 0, temp, 5, 2);
			// Two byte duration (seconds)
			Array.Copy(utility.formatInt(nmrFlushDuration.Value), 0, temp, 7, 2);
			// Two byte temperature (in C or F)
			Array.Copy(utility.formatTempFC(nmrFlushTemp.Value, tempScale), 0, temp, 9, 2);
			// Two byte break temperature (in C or F)
			Array.Copy(utility.formatTemperature("80"), 0, temp, 11, 2);
			// The bytes sent from index 3 onward become the cached settings, so valveData keeps
			// the same layout that fillBoxes reads: flags, then wait, duration and temperature.
			// valveData may be the array Form1.volatileValveData holds, so the copy goes into a
			// new one, which Form1.volatileValveData takes only when the send succeeds.
			valveData = (byte[])valveData.Clone();
			// For example, 1 day and 2 hours go out as (1*24+2)*60 = 1560 minutes, which fillBoxes
			// turns back into 26 hours, shown as 1 day and 2 hours.
			Array.Copy(temp, 3, valveData, 0, DATA_LENGTH);
			Form1 write = new Form1();
			// If the send fails, valveData keeps the new values, Form1.volatileValveData keeps the
			// old ones, and dirtyData is left as it was.
			if (write.sendData(temp))
			{
				txtSending.Text = "OK";
				Form1.volatileValveData = valveData;
				dirtyData = false; // because the data has been saved
			}
			else
				txtSending.Text = rm.GetString("strFail");
		}

		/// <summary>
		/// Needs at least 8 bytes: [0] flags, [2..3] wait minutes, [4..5] duration, [6..7]
		/// temperature, each pair high byte first.
		/// </summary>
		private void fillBoxes(byte[] data)
		{
			if ((data[0] & 0x20) == 0x20)
				chkDutyFlush.Checked = true;
			else
				chkDutyFlush.Checked = false;

			if ((data[0] & 0x40) == 0x40)
				chkDisinfect.Checked = true;
			else
				chkDisinfect.Checked = false;

			// wait time
			int temp = data[2] << 8;
			temp += data[3];
			// Keeps whole hours and drops leftover minutes; for example, bytes 0x05, 0xA0 give
			// 1440 minutes, which is 24 hours, shown as 1 day and 0 hours.
			temp /= 60;
			decimal dectemp = Convert.ToDecimal(temp);
			// A day count above 40 lies outside nmrWaitDays' range and throws; the empty catch
			// then leaves the days box unchanged.
			try
			{
				nmrFlushWait.Value = (dectemp % 24);
				nmrWaitDays.Value = (temp / 24);
			}
			catch {}
			// duration
			temp = data[4] << 8;
			temp += data[5];
			dectemp = Convert.ToDecimal(temp);
			// A duration outside 1 to 59 falls back to 1, the box's minimum.
			if (temp <= 59 && temp > 0)
				nmrFlushDuration.Value = dectemp;
			else
				nmrFlushDuration.Value = 1;
			// duty flush temperature
			temp = data[6] << 8;
			temp += data[7];
			dectemp = Utility.tempConvertFC(temp, tempScale);
			// A converted temperature outside the box's current range is skipped, and the box
			// keeps its value.
			if ( dectemp <= nmrFlushTemp.Maximum && dectemp >= nmrFlushTemp.Minimum)
				nmrFlushTemp.Value = dectemp;
		}

		// marks data as dirty
		private void nmrFlushTemp_ValueChanged(object sender, System.EventArgs e)
		{
			dirtyData = true;
		}

		// marks data as dirty
		private void nmrFlushDuration_ValueChanged(object sender, System.EventArgs e)
		{
			dirtyData = true;
		}

		// prompts the user to save the data if it's been changed
		private void Valve_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			System.Resources.ResourceManager rm = new System.Resources.ResourceManager("IrDABeamer.WinFormStrings",
				typeof(Form1).Assembly);

			if (dirtyData)
			{
				DialogResult response = MessageBox.Show(rm.GetString("strDirtyData"), rm.GetString("strWarning"),
					MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (response == DialogResult.Yes)
				{
					// The close is cancelled even on Yes, so the form stays open to show the write
					// result; closing again skips the prompt if the write cleared dirtyData.
					e.Cancel = true;
					this.btnWrite_Click(sender, e);
				}
				else if (response == DialogResult.Cancel)
					e.Cancel = true;
			}
		}

		/// <summary>
		/// InitializeComponent wires both checkboxes to this handler, so toggling either one marks
		/// the data dirty.
		/// </summary>
		private void chkDisinfect_CheckStateChanged(object sender, System.EventArgs e)
		{
			dirtyData = true;
		}

		/// <summary>
		/// Setting nmrFlushWait.Value to 1 raises this handler again, and on that second pass the
		/// condition is false, so it stops there.
		/// </summary>
		private void nmrFlushWait_ValueChanged(object sender, System.EventArgs e)
		{
			// keeps the total wait time from being zero
			if (nmrWaitDays.Value == 0 && nmrFlushWait.Value < 1)
				nmrFlushWait.Value = 1;
			dirtyData = true;
		}

		private void Valve_Load(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// For example, lowering 1 day 0 hours to 0 days raises the hours box to 1, which gives a
		/// 60-minute wait instead of none.
		/// </summary>
		private void nmrWaitDays_ValueChanged(object sender, System.EventArgs e)
		{
			// keeps the total wait time from being zero
			if (nmrWaitDays.Value == 0 && nmrFlushWait.Value < 1)
				nmrFlushWait.Value = 1;
			dirtyData = true;
		}
	}
}
