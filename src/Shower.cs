/*
 * Edits a valve's shower settings: three temperature setpoints (max, default, min) and the
 * full-cold, disinfection and duty-flush flags. The constructor fills the controls from the
 * 12-byte block in Form1.shower. Read replaces that block with one fetched through a new Form1,
 * and Write packs the controls into a 40-byte message sent the same way. Raw setpoints convert to
 * whole degrees through Utility, in Fahrenheit when the culture is en-US and in Celsius otherwise.
 * The spinner handlers keep max and min at least 3 degrees apart with the default between them,
 * the writing flag turns that off during Read, and dirtyData drives the save prompt on closing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Net.Sockets;
using System.Resources;

namespace IRDABeamer
{
	public class Shower : System.Windows.Forms.Form
	{	
		private const byte SHOWER = 2;
		private const byte ALL_OUTLETS = 0x1f;
		private const byte BODY_JETS = 0x01;
		private const byte FLOW = 0x03;
		/// <summary>
		/// Size of the block fetched on Read, and of the payload Write copies back into showerData.
		/// </summary>
		private const int DATA_LENGTH = 12;

		private System.Windows.Forms.Button btnRead;
		private System.Windows.Forms.Button btnWrite;
		private System.Windows.Forms.CheckBox chkDisinfect;
		private System.Windows.Forms.NumericUpDown nmrMax;
		private System.Windows.Forms.NumericUpDown nmrMin;
		private System.Windows.Forms.NumericUpDown nmrDefault;
		private System.Windows.Forms.TextBox txtSending;
        private CheckBox chkFullCold;
        private CheckBox chkDutyFlush;
        private Label lblOptions;
        private Label lblMin;
        private Label lblDefault;
        private Label lblMax;
        private Label lblSetpoints;
        private Label lblShower;

		private string lang;
		/// <summary>
		/// True selects Fahrenheit conversion in Utility and the 86–122 spinner range; false keeps
		/// Celsius and the designer's 30–50 range.
		/// </summary>
		private bool tempScale;
        /// <summary>
        /// Access level passed to the constructor; only 2 enables the disinfection and duty-flush
        /// boxes, which the designer creates disabled.
        /// </summary>
        private int engineer;
		/// <summary>
		/// Layout as read: [0] is 0x80 on a failed read, and [1] holds flag bits 0x40 for
		/// disinfection and 0x20 for duty flush. [5–6], [7–8] and [9–10] are the big-endian raw
		/// max, min and default, and bit 0x01 of [11] is full cold.
		/// </summary>
		private byte[] showerData;
		/// <summary>
		/// Set by every value and check-box handler, and cleared after the constructor's load, a
		/// successful read or a successful write; Shower_Closing offers to save while it is set.
		/// </summary>
		private bool dirtyData=false;
		/// <summary>
		/// Stays false until the form first gets focus, so the check-box handlers skip the
		/// Form1.volatileValveData check while the constructor ticks boxes from stored data.
		/// </summary>
		private bool initialised;
		/// <summary>
		/// While false, the max and min handlers only mark the data dirty and leave the other
		/// spinners alone; btnRead_Click clears it while loading.
		/// </summary>
		private bool writing=true;
		
		public Shower()
		{
			InitializeComponent();
		}

        public Shower(int access, string heading)
        {
            InitializeComponent();
            initialised = false;
            ResourceManager strings = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
            lang = System.Globalization.CultureInfo.CurrentCulture.Name;
            // Only en-US switches to Fahrenheit, widening the spinners to 86–122 before any stored
            // value loads, so the range checks below test against Fahrenheit limits.
            if (lang == "en-US")
            {
                this.lblSetpoints.Text = strings.GetString("strSetPointF");
                this.nmrMax.Maximum = 122;
                this.nmrMax.Minimum = 86;
                this.nmrMax.Value = 122;
                this.nmrMin.Maximum = 122;
                this.nmrMin.Minimum = 86;
                this.nmrMin.Value = 86;
                this.nmrDefault.Maximum = 122;
                this.nmrDefault.Minimum = 86;
                this.nmrDefault.Value = 100;
                tempScale = true;
            }
            else
            {
                this.lblSetpoints.Text = strings.GetString("strSetPoint");
                tempScale = false;
            }
            this.lblMax.Text = strings.GetString("strMax");
            this.lblMin.Text = strings.GetString("strMin");
            this.lblDefault.Text = strings.GetString("strDefault");
            this.lblOptions.Text = strings.GetString("strOption");
            this.chkDisinfect.Text = strings.GetString("strDisinfection");
            this.chkDutyFlush.Text = strings.GetString("strDutyFlush");
            this.chkFullCold.Text = strings.GetString("strFullCold");
            this.btnRead.Text = strings.GetString("strRead");
            this.btnWrite.Text = strings.GetString("strWrite");
            this.Text = Form1.strLocation;
            showerData = Form1.shower;
            engineer = access;
            this.lblShower.Text = heading;
            // Bounds the default by the starting max and min; the max and min handlers then move
            // these bounds as the stored values load below.
            nmrDefault.Maximum = nmrMax.Value;
            nmrDefault.Minimum = nmrMin.Value;

            decimal temp;
            // Example: raw bytes 0x01, 0xB3 give 435, which converts to (435 + 615) / 25 = 42 in
            // Celsius.
            int t = (showerData[5] << 8) + showerData[6];
            temp = Utility.tempConvertFC(t, tempScale);
            // Setting Value outside Minimum..Maximum throws, so an out-of-range stored value falls
            // back to the spinner's Minimum. writing is true here, so nmrMax_ValueChanged runs and
            // can raise max to min + 3.
            if (temp <= nmrMax.Maximum && temp >= nmrMax.Minimum)
            {
                nmrMax.Value = temp;
            }
            else
            {
                nmrMax.Value = nmrMax.Minimum;
            }
            t = (showerData[7] << 8) + showerData[8];
            temp = Utility.tempConvertFC(t, tempScale);
            // Loading min after max lets nmrMin_ValueChanged pull min down to max − 3 and push the
            // default into the new range.
            if (temp <= nmrMin.Maximum && temp >= nmrMin.Minimum)
            {
                nmrMin.Value = temp;
            }
            else
            {
                nmrMin.Value = nmrMin.Minimum;
            }
            t = (showerData[9] << 8) + showerData[10];
            temp = Utility.tempConvertFC(t, tempScale);
            if (temp <= nmrDefault.Maximum && temp >= nmrDefault.Minimum)
            {
                nmrDefault.Value = temp;
            }
            else
            {
                nmrDefault.Value = nmrDefault.Minimum;
            }
            if (engineer == 2)
            {
                chkDisinfect.Enabled = true;
                chkDutyFlush.Enabled = true;
            }
            // Ticking these boxes runs their handlers, but initialised is still false, so no
            // volatileValveData check or warning happens.
            if ((showerData[1] & 0x40) == 0x40)
            {
                chkDisinfect.Checked = true;
            }
            else
            {
                chkDisinfect.Checked = false;
            }
            if ((showerData[1] & 0x20) == 0x20)
            {
                chkDutyFlush.Checked = true;
            }
            else
            {
                chkDutyFlush.Checked = false;
            }
            if ((showerData[11] & 0x01) == 0x01)
            {
                chkFullCold.Checked = true;
            }
            else
            {
                chkFullCold.Checked = false;
            }
            // The handlers that fired during loading set dirtyData, so it is cleared last and the
            // form opens without pending changes.
            dirtyData = false;
        }

		
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.chkDisinfect = new System.Windows.Forms.CheckBox();
			this.btnRead = new System.Windows.Forms.Button();
			this.btnWrite = new System.Windows.Forms.Button();
			this.nmrMax = new System.Windows.Forms.NumericUpDown();
			this.nmrMin = new System.Windows.Forms.NumericUpDown();
			this.nmrDefault = new System.Windows.Forms.NumericUpDown();
			this.txtSending = new System.Windows.Forms.TextBox();
			this.chkFullCold = new System.Windows.Forms.CheckBox();
			this.chkDutyFlush = new System.Windows.Forms.CheckBox();
			this.lblOptions = new System.Windows.Forms.Label();
			this.lblMin = new System.Windows.Forms.Label();
			this.lblDefault = new System.Windows.Forms.Label();
            this.lblMax = new System.Windows.Forms.Label();
			this.lblSetpoints = new System.Windows.Forms.Label();
			this.lblShower = new System.Windows.Forms.Label();
			// 
			// chkDisinfect
			// 
			this.chkDisinfect.Enabled = false;
			this.chkDisinfect.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.chkDisinfect.Location = new System.Drawing.Point(64, 152);
			this.chkDisinfect.Size = new System.Drawing.Size(120, 16);
			this.chkDisinfect.CheckStateChanged += new System.EventHandler(this.chkDisinfect_CheckStateChanged);
			// 
			// btnRead
			// 
			this.btnRead.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnRead.Location = new System.Drawing.Point(32, 240);
			this.btnRead.Size = new System.Drawing.Size(72, 24);
			this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
			// 
			// btnWrite
			// 
			this.btnWrite.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnWrite.Location = new System.Drawing.Point(136, 240);
			this.btnWrite.Size = new System.Drawing.Size(72, 24);
			this.btnWrite.Click += new System.EventHandler(this.btnWrite_Click);
			// 
			// nmrMax
			// 
			this.nmrMax.Location = new System.Drawing.Point(8, 72);
			this.nmrMax.Maximum = new System.Decimal(new int[] {
																   50,
																   0,
																   0,
																   0});
			this.nmrMax.Minimum = new System.Decimal(new int[] {
																   30,
																   0,
																   0,
																   0});
			this.nmrMax.Size = new System.Drawing.Size(56, 20);
			this.nmrMax.Value = new System.Decimal(new int[] {
																 42,
																 0,
																 0,
																 0});
			this.nmrMax.LostFocus += new System.EventHandler(this.nmrMax_TextChanged);
			this.nmrMax.TextChanged += new System.EventHandler(this.nmrMax_TextChanged);
			this.nmrMax.ValueChanged += new System.EventHandler(this.nmrMax_ValueChanged);
			// 
			// nmrMin
			// 
			this.nmrMin.Location = new System.Drawing.Point(168, 72);
			this.nmrMin.Maximum = new System.Decimal(new int[] {
																   50,
																   0,
																   0,
																   0});
			this.nmrMin.Minimum = new System.Decimal(new int[] {
																   30,
																   0,
																   0,
																   0});
			this.nmrMin.Size = new System.Drawing.Size(56, 20);
			this.nmrMin.Value = new System.Decimal(new int[] {
																 30,
																 0,
																 0,
																 0});
			this.nmrMin.ValueChanged += new System.EventHandler(this.nmrMin_ValueChanged);
			// 
			// nmrDefault
			// 
			this.nmrDefault.Location = new System.Drawing.Point(88, 72);
			this.nmrDefault.Maximum = new System.Decimal(new int[] {
																	   50,
																	   0,
																	   0,
																	   0});
			this.nmrDefault.Minimum = new System.Decimal(new int[] {
																	   30,
																	   0,
																	   0,
																	   0});
			this.nmrDefault.Size = new System.Drawing.Size(56, 20);
			this.nmrDefault.Value = new System.Decimal(new int[] {
																	 30,
																	 0,
																	 0,
																	 0});
			this.nmrDefault.ValueChanged += new System.EventHandler(this.nmrDefault_ValueChanged);
			// 
			// txtSending
			// 
			this.txtSending.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.txtSending.Location = new System.Drawing.Point(86, 208);
			this.txtSending.Size = new System.Drawing.Size(66, 20);
			this.txtSending.Text = "";
			// 
			// chkFullCold
			// 
			this.chkFullCold.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.chkFullCold.Location = new System.Drawing.Point(64, 128);
			this.chkFullCold.Size = new System.Drawing.Size(120, 20);
			this.chkFullCold.CheckStateChanged += new System.EventHandler(this.chkFullCold_CheckStateChanged);
			// 
			// chkDutyFlush
			// 
			this.chkDutyFlush.Enabled = false;
			this.chkDutyFlush.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.chkDutyFlush.Location = new System.Drawing.Point(64, 176);
			this.chkDutyFlush.Size = new System.Drawing.Size(160, 16);
			this.chkDutyFlush.CheckStateChanged += new System.EventHandler(this.chkDutyFlush_CheckStateChanged);
			// 
			// lblOptions
			// 
			this.lblOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblOptions.Location = new System.Drawing.Point(56, 112);
			this.lblOptions.Size = new System.Drawing.Size(120, 16);
			this.lblOptions.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblMin
			// 
			this.lblMin.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblMin.Location = new System.Drawing.Point(176, 56);
			this.lblMin.Size = new System.Drawing.Size(40, 16);
			this.lblMin.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblDefault
			// 
			this.lblDefault.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblDefault.Location = new System.Drawing.Point(69, 56);
			this.lblDefault.Size = new System.Drawing.Size(96, 16);
			this.lblDefault.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblMax
			// 
			this.lblMax.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblMax.Location = new System.Drawing.Point(20, 56);
			this.lblMax.Size = new System.Drawing.Size(32, 16);
			this.lblMax.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblSetpoints
			// 
			this.lblSetpoints.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblSetpoints.Location = new System.Drawing.Point(61, 40);
			this.lblSetpoints.Size = new System.Drawing.Size(112, 16);
			this.lblSetpoints.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblShower
			// 
			this.lblShower.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold);
			this.lblShower.Location = new System.Drawing.Point(8, 8);
			this.lblShower.Size = new System.Drawing.Size(224, 32);
			this.lblShower.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// Shower
			// 
			this.ClientSize = new System.Drawing.Size(234, 288);
			this.Controls.Add(this.chkFullCold);
			this.Controls.Add(this.txtSending);
			this.Controls.Add(this.lblShower);
			this.Controls.Add(this.nmrDefault);
			this.Controls.Add(this.nmrMin);
			this.Controls.Add(this.nmrMax);
			this.Controls.Add(this.btnWrite);
			this.Controls.Add(this.btnRead);
			this.Controls.Add(this.lblOptions);
			this.Controls.Add(this.chkDisinfect);
			this.Controls.Add(this.lblSetpoints);
			this.Controls.Add(this.lblDefault);
			this.Controls.Add(this.lblMin);
			this.Controls.Add(this.lblMax);
			this.Controls.Add(this.chkDutyFlush);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.Closing += new CancelEventHandler(this.Shower_Closing);
			this.GotFocus += new System.EventHandler(this.Shower_GotFocus);

		}
		#endregion

		private void btnRead_Click(object sender, System.EventArgs e)
		{
			ResourceManager strings = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			txtSending.Text = strings.GetString("strReading");

			// A new Form1 does the transfer. The read counts as failed if getSuccess is false or
			// the block's first byte is the 0x80 error marker, and then the controls keep their
			// values.
			Form1 getShower = new Form1();
			showerData = getShower.fetchData(0x03, DATA_LENGTH); 
			if (!getShower.getSuccess() || showerData[0] == 0x80)
			{
				txtSending.Text = strings.GetString("strFail");
				return;
			}
			// Once the form has had focus, a box ticked here may be unticked again by its handler
			// if Form1.volatileValveData lacks the matching bit.
			if((showerData[1] & 0x20)==0x20)
			{
				chkDutyFlush.Checked = true;
			}
			else
			{
				chkDutyFlush.Checked = false;
			}
			if((showerData[1] & 0x40)==0x40)
			{
				chkDisinfect.Checked = true;
			}
			else
			{
				chkDisinfect.Checked = false;
			}
			// Turns off the max/min coupling so stored values load as they are, in any order; the
			// default's bounds are then set by hand below.
			writing = false;
			int t;
			decimal temp;
			t = showerData[5] << 8;
			t += showerData[6];
			temp = Utility.tempConvertFC(t, tempScale);
			// A setpoint outside the spinner's range is ignored, and the spinner keeps its value.
			if (temp <= nmrMax.Maximum && temp >= nmrMax.Minimum)
				nmrMax.Value = temp;
			t = showerData[7] << 8;
			t += showerData[8];
			temp = Utility.tempConvertFC(t, tempScale);
			if (temp <= nmrMin.Maximum && temp >= nmrMin.Minimum)
				nmrMin.Value = temp;
			// The default's bounds must follow the loaded max and min before the stored default is
			// checked against them.
			nmrDefault.Maximum = nmrMax.Value;
			nmrDefault.Minimum = nmrMin.Value;
			t = showerData[9] << 8;
			t += showerData[10];
			temp = Utility.tempConvertFC(t, tempScale);
			if (temp <= nmrDefault.Maximum && temp >= nmrDefault.Minimum)
				nmrDefault.Value = temp;
			
			if((showerData[11] & 0x01)==0x01)
			{
				chkFullCold.Checked=true;
			}
			else
			{
				chkFullCold.Checked=false;
			}
			txtSending.Text="OK";
			dirtyData = false;
			writing = true;
		}

		private void btnWrite_Click(object sender, System.EventArgs e)
		{
			ResourceManager strings = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			Utility util = new Utility();
			txtSending.Text = strings.GetString("strWriting");
			// 40 bytes, the same as Utility.BUFFER_LENGTH; bytes 15 onward stay zero.
			byte[] showerToSend = new byte[40];
			// Header: byte 1 equals Utility.SHOWER_WRITE and byte 2 equals Utility.SHOWER_LENGTH.
			// Bytes 3 to 14 form the 12-byte payload in the same order as a read block, so
			// showerToSend[n] lands in showerData[n − 3].
			showerToSend[0] = 0x03;
			showerToSend[1] = 0x8C;
			showerToSend[2] = 11;
			showerToSend[3] = 0x02;
			showerToSend[4] = BODY_JETS;
			showerToSend[5] = ALL_OUTLETS;
			showerToSend[6] = BODY_JETS;
			showerToSend[7] = FLOW;
            // Byte 4 becomes showerData[1], so these set the same 0x20 and 0x40 bits that a read
            // tests.
            if (chkDutyFlush.Checked)
            {
                showerToSend[4] |= 0x20;
            }
			if (chkDisinfect.Checked)
			{
				showerToSend[4] |= 0x40;
			}
			// Each setpoint becomes two big-endian raw bytes: 42 °C gives 42 × 25 − 615 = 435, or
			// 0x01 0xB3, and 100 °F gives 100 × 14 − 1078 = 322, or 0x01 0x42.
			Array.Copy(util.formatTempFC(nmrMax.Value, tempScale), 0, showerToSend, 8, 2);
			Array.Copy(util.formatTempFC(nmrMin.Value, tempScale), 0, showerToSend, 10, 2);
			Array.Copy(util.formatTempFC(nmrDefault.Value, tempScale), 0, showerToSend, 12, 2);
			if (chkFullCold.Checked)
			{
				showerToSend[14] = 0x01;
			}
			else
			{
				showerToSend[14] = 0x00;
			}
			// Copies bytes 3–14 into showerData so it matches the layout a read returns
			// (showerData[5] is showerToSend[8], and so on). This happens before sending, so
			// showerData holds the new values even if the send fails. showerData may be the array
			// Form1.shower holds, so the copy goes into a new one, and Form1.shower is only updated
			// on success.
			showerData = (byte[])showerData.Clone();
			Array.Copy(showerToSend, 3, showerData, 0, 12);
			Form1 sendShower = new Form1();
			// On failure dirtyData stays set, so closing still prompts.
			if (sendShower.sendData(showerToSend))
			{
				txtSending.Text = "OK";
				Form1.shower = showerData;
				dirtyData = false;
			}
			else
			{
				txtSending.Text = strings.GetString("strFail");
			}
		}

		/// <summary>
		/// Keeps max at least 3 degrees above min and keeps the default at or below max, except
		/// while btnRead_Click loads the valve's values. Assigning nmrMax.Value here re-enters this
		/// handler once with the corrected value.
		/// </summary>
		private void nmrMax_ValueChanged(object sender, System.EventArgs e)
		{
			dirtyData = true;
			if(writing == true)
			{
				nmrDefault.Maximum = nmrMax.Value;
				if(nmrMax.Value<nmrMin.Value+3)
				{
					// With min at 35, a max of 36 becomes 38.
					nmrMax.Value = nmrMin.Value + 3;
				}
				if(nmrDefault.Value>nmrMax.Value)
				{
					nmrDefault.Value = nmrMax.Value;
				}
			}
		}

		/// <summary>
		/// Mirror of the max handler: min stays at least 3 below max and the default stays within
		/// [min, max], except while btnRead_Click loads the valve's values.
		/// </summary>
		private void nmrMin_ValueChanged(object sender, System.EventArgs e)
		{
			dirtyData = true;
			if(writing == true)
			{
				nmrDefault.Minimum = nmrMin.Value;
				if(nmrMin.Value>nmrMax.Value-3)
				{
					// With max at 42, a min of 41 becomes 39; the assignment re-enters this
					// handler once.
					nmrMin.Value = nmrMax.Value - 3;
				}
				if(nmrDefault.Value<nmrMin.Value)
				{
					nmrDefault.Value = nmrMin.Value;
				}
				if(nmrDefault.Value>nmrMax.Value)
				{
					nmrDefault.Value = nmrMax.Value;
				}
			}
		}

		/// <summary>
		/// Returns the array itself; after a write it is the copy holding the written values,
		/// whether or not the send succeeded.
		/// </summary>
		public byte[] getData()
		{
			return showerData;
		}

		private void nmrDefault_ValueChanged(object sender, System.EventArgs e)
		{
			dirtyData = true;
		}

		private void Shower_Closing(object sender, CancelEventArgs e)
		{
			ResourceManager strings = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			if (dirtyData)
			{
				DialogResult rgtResult = MessageBox.Show(strings.GetString("strDirtyData"), strings.GetString("strWarning"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				// Yes cancels this close and writes, so the form stays open either way; a later
				// close goes through unprompted only if the write cleared dirtyData. No closes
				// without saving.
				if (rgtResult == DialogResult.Yes)
				{
					e.Cancel = true;
					this.btnWrite_Click(sender, e);
				}
				else if (rgtResult == DialogResult.Cancel)
				{
					e.Cancel = true;
				}
			}
		}

		private void chkFullCold_CheckStateChanged(object sender, System.EventArgs e)
		{
			dirtyData = true;
		}

		private void chkDisinfect_CheckStateChanged(object sender, System.EventArgs e)
		{
			ResourceManager strings = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
            // Ticking is refused with a warning when bit 0x40 of Form1.volatileValveData[0] is
            // clear; the check is skipped until the form first gets focus.
            if (chkDisinfect.Checked && initialised)
            {
                if ((Form1.volatileValveData[0] & 0x40) != 0x40)
                {
                    MessageBox.Show(strings.GetString("strDisinfectCheck"), strings.GetString("strWarning"));
                    // Unticking from inside the handler re-enters it with Checked false, which
                    // only sets dirtyData.
                    chkDisinfect.Checked = false;
                }
            }
            dirtyData = true;
		}

		private void chkDutyFlush_CheckStateChanged(object sender, System.EventArgs e)
		{
            ResourceManager strings = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);

            // Same rule as the disinfection box, using bit 0x20 of Form1.volatileValveData[0].
            if (chkDutyFlush.Checked && initialised)
            {
                if ((Form1.volatileValveData[0] & 0x20) != 0x20)
                {
                    MessageBox.Show(strings.GetString("strDutyCheck"), strings.GetString("strWarning"));
                    chkDutyFlush.Checked = false;
                }
            }
            dirtyData = true;
		}

        private void nmrMax_TextChanged(object sender, EventArgs e)
        {
        }

        private void Shower_GotFocus(object sender, EventArgs e)
        {
            initialised = true;
        }

	}
}
