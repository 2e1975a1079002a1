/*
 * Edits a valve's bath settings: maximum, minimum and default temperatures, plus disinfection,
 * duty flush and full cold flags. The constructor decodes them from the shared Form1.bath bytes.
 * Read fetches fresh bytes through Form1.fetchData. Write packs the controls into a frame for
 * Form1.sendData and stores the decoded-layout copy in Form1.bath on success. Value handlers keep
 * max at least three above min and the default between them, and mark the data dirty so closing
 * can offer to write; the writing and initialised flags switch parts of that behaviour off during
 * loading.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.Globalization;
using System.Resources;
using System.Reflection;

namespace IRDABeamer
{
	public class Bath : System.Windows.Forms.Form
	{
		private const byte BATH = 0x01;
		/// <summary>
		/// Index in bathData of the full cold byte, whose bit 0x01 holds the flag.
		/// </summary>
		private const int DATA_LENGTH = 12;

		private System.Windows.Forms.Button btnRead;
		private System.Windows.Forms.Button btnWrite;
		private System.Windows.Forms.CheckBox chkDisinfect;
		private System.Windows.Forms.CheckBox chkDutyFlush;
		private System.Windows.Forms.TextBox txtSending;
		private System.Windows.Forms.NumericUpDown nmrMax;
		private System.Windows.Forms.NumericUpDown nmrDefault;
		private System.Windows.Forms.NumericUpDown nmrMin;

		/// <summary>
		/// Decoded bath block: byte 1 holds the flags (0x40 disinfect, 0x20 duty flush), bytes 2-3,
		/// 4-5 and 6-7 the max, min and default temperatures high byte first, and byte 12 the full
		/// cold flag.
		/// </summary>
		private byte[] bathData;
		private System.Windows.Forms.CheckBox chkFullCold;
		private System.Windows.Forms.Label lblBath;
		private System.Windows.Forms.Label lblMax;
		private System.Windows.Forms.Label lblMin;
		private System.Windows.Forms.Label lblDefault;
		private System.Windows.Forms.Label lblOptions;
		private System.Windows.Forms.Label lblSetpoints;
		private System.Windows.Forms.Label label3;

		private String lang;
		/// <summary>
		/// True for the en-US culture; passed to every conversion between raw values and the
		/// displayed scale.
		/// </summary>
		private Boolean tempScale;
		private int engineer;
		/// <summary>
		/// Set by every value and check handler and cleared after loading or a successful write;
		/// Bath_Closing prompts while it is set.
		/// </summary>
		private Boolean dirtyData;
		/// <summary>
		/// False until the form first gets focus, so the checks set by the constructor raise no
		/// flag warnings.
		/// </summary>
		private Boolean initialised;
		/// <summary>
		/// While true, the max and min handlers clamp the other controls; btnRead_Click clears it
		/// so read values load without that clamping.
		/// </summary>
		private Boolean writing = true;

		/// <summary>
		/// Builds only the designer layout; bathData, the scale and the localized texts stay unset.
		/// </summary>
		public Bath()
		{
			InitializeComponent();
		}

		public Bath(int access)
		{
			InitializeComponent();

			initialised = false;

			ResourceManager rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			lang = CultureInfo.CurrentCulture.Name;

			// en-US replaces the designer's 30..50 range on all three controls with 86..122.
			if ( lang == "en-US" ) 
			{
				lblSetpoints.Text = rm.GetString("strSetPointF");
				nmrMax.Maximum = 122;
				nmrMax.Minimum = 86;
				nmrMax.Value = 122;
				nmrMin.Maximum = 122;
				nmrMin.Minimum = 86;
				nmrMin.Value = 86;
				nmrDefault.Maximum = 122;
				nmrDefault.Minimum = 86;
				nmrDefault.Value = 100;
				tempScale = true;
			} 
			else 
			{
				lblSetpoints.Text = rm.GetString("strSetPoint");
				tempScale = false;
			}



			lblBath.Text = rm.GetString("strBath");
			lblMax.Text = rm.GetString("strMax");
			lblMin.Text = rm.GetString("strMin");
			lblDefault.Text = rm.GetString("strDefault");
			lblOptions.Text = rm.GetString("strOption");
			chkDisinfect.Text = rm.GetString("strDisinfection");
			chkDutyFlush.Text = rm.GetString("strDutyFlush");
			chkFullCold.Text = rm.GetString("strFullCold");
			btnRead.Text = rm.GetString("strRead");
			btnWrite.Text = rm.GetString("strWrite");
			this.Text = Form1.strLocation;


			bathData = Form1.bath;
			engineer = access;

			try
			{
				// Setting max and min below fires their handlers, since writing is true here, and
				// those move these limits again and enforce the three-degree gap.
				nmrDefault.Maximum = nmrMax.Value;
				nmrDefault.Minimum = nmrMin.Value;

				// Example: bytes 0x01 and 0x2C give 256 + 44 = 300 raw before conversion. A value
				// outside the control's range is skipped and the control keeps its start value.
				int tempInt = (int)((bathData[2] << 8) + bathData[3]);
				decimal temp = Utility.tempConvertFC(tempInt, tempScale);
				if (temp <= nmrMax.Maximum && temp >= nmrMax.Minimum)
					nmrMax.Value = temp;

				tempInt = (int)((bathData[4] << 8) + bathData[5]);
				temp = Utility.tempConvertFC(tempInt, tempScale);
				if (temp <= nmrMin.Maximum && temp >= nmrMin.Minimum)
					nmrMin.Value = temp;

				tempInt = (int)((bathData[6] << 8) + bathData[7]);
				temp = Utility.tempConvertFC(tempInt, tempScale);
				// Set without the range test used above; a value outside nmrDefault's limits
				// throws, and the empty catch then leaves the default unchanged.
				nmrDefault.Value = temp;
			}
			catch
			{
			}

			// Access level 2 enables the disinfection and duty flush boxes; other levels keep
			// their designer Enabled state.
			if (engineer == 2)
			{
				chkDisinfect.Enabled = true;
				chkDutyFlush.Enabled = true;
			}

			// These assignments fire the check handlers, but initialised is still false, so no
			// warning appears.
			if ((byte)(bathData[1] & (byte)0x40) == 0x40)
				chkDisinfect.Checked = true;
			else
				chkDisinfect.Checked = false;

			if ((byte)(bathData[1] & (byte)0x20) == 0x20)
				chkDutyFlush.Checked = true;
			else
				chkDutyFlush.Checked = false;

			if ((byte)(bathData[DATA_LENGTH] & (byte)0x01) == 0x01)
				chkFullCold.Checked = true;
			else
				chkFullCold.Checked = false;

			// The handlers fired by the loads above marked the data dirty, so it is cleared last
			// and opening the form alone never triggers the closing prompt.
			dirtyData = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Bath));
			this.lblMax = new System.Windows.Forms.Label();
			this.lblMin = new System.Windows.Forms.Label();
			this.lblDefault = new System.Windows.Forms.Label();
			this.chkDisinfect = new System.Windows.Forms.CheckBox();
			this.chkDutyFlush = new System.Windows.Forms.CheckBox();
			this.lblOptions = new System.Windows.Forms.Label();
			this.btnRead = new System.Windows.Forms.Button();
			this.btnWrite = new System.Windows.Forms.Button();
			this.txtSending = new System.Windows.Forms.TextBox();
			this.nmrMax = new System.Windows.Forms.NumericUpDown();
			this.nmrDefault = new System.Windows.Forms.NumericUpDown();
			this.nmrMin = new System.Windows.Forms.NumericUpDown();
			this.chkFullCold = new System.Windows.Forms.CheckBox();
			this.lblSetpoints = new System.Windows.Forms.Label();
			this.lblBath = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			// 
			// lblMax
			// 
			this.lblMax.Enabled = ((bool)(resources.GetObject("lblMax.Enabled")));
			this.lblMax.Font = ((System.Drawing.Font)(resources.GetObject("lblMax.Font")));
			this.lblMax.Location = ((System.Drawing.Point)(resources.GetObject("lblMax.Location")));
			this.lblMax.Size = ((System.Drawing.Size)(resources.GetObject("lblMax.Size")));
			this.lblMax.Text = resources.GetString("lblMax.Text");
			this.lblMax.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblMax.TextAlign")));
			this.lblMax.Visible = ((bool)(resources.GetObject("lblMax.Visible")));
			// 
			// lblMin
			// 
			this.lblMin.Enabled = ((bool)(resources.GetObject("lblMin.Enabled")));
			this.lblMin.Font = ((System.Drawing.Font)(resources.GetObject("lblMin.Font")));
			this.lblMin.Location = ((System.Drawing.Point)(resources.GetObject("lblMin.Location")));
			this.lblMin.Size = ((System.Drawing.Size)(resources.GetObject("lblMin.Size")));
			this.lblMin.Text = resources.GetString("lblMin.Text");
			this.lblMin.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblMin.TextAlign")));
			this.lblMin.Visible = ((bool)(resources.GetObject("lblMin.Visible")));
			// 
			// lblDefault
			// 
			this.lblDefault.Enabled = ((bool)(resources.GetObject("lblDefault.Enabled")));
			this.lblDefault.Font = ((System.Drawing.Font)(resources.GetObject("lblDefault.Font")));
			this.lblDefault.Location = ((System.Drawing.Point)(resources.GetObject("lblDefault.Location")));
			this.lblDefault.Size = ((System.Drawing.Size)(resources.GetObject("lblDefault.Size")));
			this.lblDefault.Text = resources.GetString("lblDefault.Text");
			this.lblDefault.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblDefault.TextAlign")));
			this.lblDefault.Visible = ((bool)(resources.GetObject("lblDefault.Visible")));
			// 
			// chkDisinfect
			// 
			this.chkDisinfect.Enabled = ((bool)(resources.GetObject("chkDisinfect.Enabled")));
			this.chkDisinfect.Font = ((System.Drawing.Font)(resources.GetObject("chkDisinfect.Font")));
			this.chkDisinfect.Location = ((System.Drawing.Point)(resources.GetObject("chkDisinfect.Location")));
			this.chkDisinfect.Size = ((System.Drawing.Size)(resources.GetObject("chkDisinfect.Size")));
			this.chkDisinfect.Text = resources.GetString("chkDisinfect.Text");
			this.chkDisinfect.Visible = ((bool)(resources.GetObject("chkDisinfect.Visible")));
			this.chkDisinfect.CheckStateChanged += new System.EventHandler(this.chkDisinfect_CheckStateChanged);
			// 
			// chkDutyFlush
			// 
			this.chkDutyFlush.Enabled = ((bool)(resources.GetObject("chkDutyFlush.Enabled")));
			this.chkDutyFlush.Font = ((System.Drawing.Font)(resources.GetObject("chkDutyFlush.Font")));
			this.chkDutyFlush.Location = ((System.Drawing.Point)(resources.GetObject("chkDutyFlush.Location")));
			this.chkDutyFlush.Size = ((System.Drawing.Size)(resources.GetObject("chkDutyFlush.Size")));
			this.chkDutyFlush.Text = resources.GetString("chkDutyFlush.Text");
			this.chkDutyFlush.Visible = ((bool)(resources.GetObject("chkDutyFlush.Visible")));
			this.chkDutyFlush.CheckStateChanged += new System.EventHandler(this.chkDutyFlush_CheckStateChanged);
			// 
			// lblOptions
			// 
			this.lblOptions.Enabled = ((bool)(resources.GetObject("lblOptions.Enabled")));
			this.lblOptions.Font = ((System.Drawing.Font)(resources.GetObject("lblOptions.Font")));
			this.lblOptions.Location = ((System.Drawing.Point)(resources.GetObject("lblOptions.Location")));
			this.lblOptions.Size = ((System.Drawing.Size)(resources.GetObject("lblOptions.Size")));
			this.lblOptions.Text = resources.GetString("lblOptions.Text");
			this.lblOptions.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblOptions.TextAlign")));
			this.lblOptions.Visible = ((bool)(resources.GetObject("lblOptions.Visible")));
			// 
			// btnRead
			// 
			this.btnRead.Enabled = ((bool)(resources.GetObject("btnRead.Enabled")));
			this.btnRead.Font = ((System.Drawing.Font)(resources.GetObject("btnRead.Font")));
			this.btnRead.Location = ((System.Drawing.Point)(resources.GetObject("btnRead.Location")));
			this.btnRead.Size = ((System.Drawing.Size)(resources.GetObject("btnRead.Size")));
			this.btnRead.Text = resources.GetString("btnRead.Text");
			this.btnRead.Visible = ((bool)(resources.GetObject("btnRead.Visible")));
			this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
			// 
			// btnWrite
			// 
			this.btnWrite.Enabled = ((bool)(resources.GetObject("btnWrite.Enabled")));
			this.btnWrite.Font = ((System.Drawing.Font)(resources.GetObject("btnWrite.Font")));
			this.btnWrite.Location = ((System.Drawing.Point)(resources.GetObject("btnWrite.Location")));
			this.btnWrite.Size = ((System.Drawing.Size)(resources.GetObject("btnWrite.Size")));
			this.btnWrite.Text = resources.GetString("btnWrite.Text");
			this.btnWrite.Visible = ((bool)(resources.GetObject("btnWrite.Visible")));
			this.btnWrite.Click += new System.EventHandler(this.btnWrite_Click);
			// 
			// txtSending
			// 
			this.txtSending.Enabled = ((bool)(resources.GetObject("txtSending.Enabled")));
			this.txtSending.Font = ((System.Drawing.Font)(resources.GetObject("txtSending.Font")));
			this.txtSending.Location = ((System.Drawing.Point)(resources.GetObject("txtSending.Location")));
			this.txtSending.MaxLength = ((int)(resources.GetObject("txtSending.MaxLength")));
			this.txtSending.Multiline = ((bool)(resources.GetObject("txtSending.Multiline")));
			this.txtSending.PasswordChar = ((char)(resources.GetObject("txtSending.PasswordChar")));
			this.txtSending.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("txtSending.ScrollBars")));
			this.txtSending.Size = ((System.Drawing.Size)(resources.GetObject("txtSending.Size")));
			this.txtSending.Text = resources.GetString("txtSending.Text");
			this.txtSending.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("txtSending.TextAlign")));
			this.txtSending.Visible = ((bool)(resources.GetObject("txtSending.Visible")));
			this.txtSending.WordWrap = ((bool)(resources.GetObject("txtSending.WordWrap")));
			// 
			// nmrMax
			// 
			this.nmrMax.Enabled = ((bool)(resources.GetObject("nmrMax.Enabled")));
			this.nmrMax.Location = ((System.Drawing.Point)(resources.GetObject("nmrMax.Location")));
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
			this.nmrMax.Size = ((System.Drawing.Size)(resources.GetObject("nmrMax.Size")));
			this.nmrMax.Value = new System.Decimal(new int[] {
															 30,
															 0,
															 0,
															 0});
			this.nmrMax.Visible = ((bool)(resources.GetObject("nmrMax.Visible")));
			this.nmrMax.ValueChanged += new System.EventHandler(this.nmrMax_ValueChanged);
			// 
			// nmrDefault
			// 
			this.nmrDefault.Enabled = ((bool)(resources.GetObject("nmrDefault.Enabled")));
			this.nmrDefault.Location = ((System.Drawing.Point)(resources.GetObject("nmrDefault.Location")));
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
			this.nmrDefault.Size = ((System.Drawing.Size)(resources.GetObject("nmrDefault.Size")));
			this.nmrDefault.Value = new System.Decimal(new int[] {
																 30,
																 0,
																 0,
																 0});
			this.nmrDefault.Visible = ((bool)(resources.GetObject("nmrDefault.Visible")));
			this.nmrDefault.ValueChanged += new System.EventHandler(this.nmrDefault_ValueChanged);
			// 
			// nmrMin
			// 
			this.nmrMin.Enabled = ((bool)(resources.GetObject("nmrMin.Enabled")));
			this.nmrMin.Location = ((System.Drawing.Point)(resources.GetObject("nmrMin.Location")));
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
			this.nmrMin.Size = ((System.Drawing.Size)(resources.GetObject("nmrMin.Size")));
			this.nmrMin.Value = new System.Decimal(new int[] {
															 30,
															 0,
															 0,
															 0});
			this.nmrMin.Visible = ((bool)(resources.GetObject("nmrMin.Visible")));
			this.nmrMin.ValueChanged += new System.EventHandler(this.nmrMin_ValueChanged);
			// 
			// chkFullCold
			// 
			this.chkFullCold.Enabled = ((bool)(resources.GetObject("chkFullCold.Enabled")));
			this.chkFullCold.Font = ((System.Drawing.Font)(resources.GetObject("chkFullCold.Font")));
			this.chkFullCold.Location = ((System.Drawing.Point)(resources.GetObject("chkFullCold.Location")));
			this.chkFullCold.Size = ((System.Drawing.Size)(resources.GetObject("chkFullCold.Size")));
			this.chkFullCold.Text = resources.GetString("chkFullCold.Text");
			this.chkFullCold.Visible = ((bool)(resources.GetObject("chkFullCold.Visible")));
			this.chkFullCold.CheckStateChanged += new System.EventHandler(this.nmrDefault_ValueChanged);
			// 
			// lblSetpoints
			// 
			this.lblSetpoints.Enabled = ((bool)(resources.GetObject("lblSetpoints.Enabled")));
			this.lblSetpoints.Font = ((System.Drawing.Font)(resources.GetObject("lblSetpoints.Font")));
			this.lblSetpoints.Location = ((System.Drawing.Point)(resources.GetObject("lblSetpoints.Location")));
			this.lblSetpoints.Size = ((System.Drawing.Size)(resources.GetObject("lblSetpoints.Size")));
			this.lblSetpoints.Text = resources.GetString("lblSetpoints.Text");
			this.lblSetpoints.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblSetpoints.TextAlign")));
			this.lblSetpoints.Visible = ((bool)(resources.GetObject("lblSetpoints.Visible")));
			// 
			// lblBath
			// 
			this.lblBath.Enabled = ((bool)(resources.GetObject("lblBath.Enabled")));
			this.lblBath.Font = ((System.Drawing.Font)(resources.GetObject("lblBath.Font")));
			this.lblBath.Location = ((System.Drawing.Point)(resources.GetObject("lblBath.Location")));
			this.lblBath.Size = ((System.Drawing.Size)(resources.GetObject("lblBath.Size")));
			this.lblBath.Text = resources.GetString("lblBath.Text");
			this.lblBath.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblBath.TextAlign")));
			this.lblBath.Visible = ((bool)(resources.GetObject("lblBath.Visible")));
			// 
			// label3
			// 
			this.label3.Enabled = ((bool)(resources.GetObject("label3.Enabled")));
			this.label3.Font = ((System.Drawing.Font)(resources.GetObject("label3.Font")));
			this.label3.Location = ((System.Drawing.Point)(resources.GetObject("label3.Location")));
			this.label3.Size = ((System.Drawing.Size)(resources.GetObject("label3.Size")));
			this.label3.Text = resources.GetString("label3.Text");
			this.label3.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label3.TextAlign")));
			this.label3.Visible = ((bool)(resources.GetObject("label3.Visible")));
			// 
			// Bath
			// 
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.chkFullCold);
			this.Controls.Add(this.lblBath);
			this.Controls.Add(this.nmrMin);
			this.Controls.Add(this.nmrDefault);
			this.Controls.Add(this.nmrMax);
			this.Controls.Add(this.txtSending);
			this.Controls.Add(this.btnWrite);
			this.Controls.Add(this.btnRead);
			this.Controls.Add(this.lblOptions);
			this.Controls.Add(this.chkDutyFlush);
			this.Controls.Add(this.chkDisinfect);
			this.Controls.Add(this.lblSetpoints);
			this.Controls.Add(this.lblDefault);
			this.Controls.Add(this.lblMin);
			this.Controls.Add(this.lblMax);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Text = resources.GetString("$this.Text");
			this.Visible = ((bool)(resources.GetObject("$this.Visible")));
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Bath_Closing);
			this.GotFocus += new System.EventHandler(this.Bath_GotFocus);
		}
		#endregion

		private void btnRead_Click(object sender, System.EventArgs e)
		{
			writing = false;
			ResourceManager rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			txtSending.Text = rm.GetString("strReading");
			byte[] temp = new byte[40];
			Form1 f = new Form1();
			// A failed transfer or a reply whose first byte is 0x80 counts as failure.
			temp = f.fetchData(0x04,13);
			bathData = temp;
				
			// On failure the controls keep their values and clamping is switched back on.
			if (!f.getSuccess() || bathData[0] == 0x80)
			{
				txtSending.Text = rm.GetString("strFail");
				writing = true;
				return;
			}
			else
			{
				if ((byte)(temp[1] & (byte)0x20) == 0x20)
					chkDutyFlush.Checked = true;
				else
					chkDutyFlush.Checked = false;

				if ((byte)(temp[1] & (byte)0x40) == 0x40)
					chkDisinfect.Checked = true;
				else
					chkDisinfect.Checked = false;

				int tempInt = (int)((bathData[2] << 8) + bathData[3]);
				decimal temp2 = Utility.tempConvertFC(tempInt, tempScale);
				if (temp2 <= nmrMax.Maximum && temp2 >= nmrMax.Minimum)
					nmrMax.Value = temp2;

				tempInt = (int)((bathData[4] << 8) + bathData[5]);
				temp2 = Utility.tempConvertFC(tempInt, tempScale);
				if (temp2 <= nmrMin.Maximum && temp2 >= nmrMin.Minimum)
					nmrMin.Value = temp2;

				// The default's limits are moved to the new max and min before its value is set,
				// for the same range reason as in the constructor. A default outside them is
				// ignored, as max and min are above.
				nmrDefault.Maximum = nmrMax.Value;
				nmrDefault.Minimum = nmrMin.Value;
				tempInt = (int)((bathData[6] << 8) + bathData[7]);
				temp2 = Utility.tempConvertFC(tempInt, tempScale);
				if (temp2 <= nmrDefault.Maximum && temp2 >= nmrDefault.Minimum)
					nmrDefault.Value = temp2;

				if ((byte)(bathData[DATA_LENGTH] & (byte)0x01) == 0x01)
					chkFullCold.Checked = true;
				else
					chkFullCold.Checked = false;
			}
			txtSending.Text="OK";
			writing = true;
		}

		private void btnWrite_Click(object sender, System.EventArgs e)
		{
			ResourceManager rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			Utility u = new Utility();
			txtSending.Text = rm.GetString("strWriting");
			byte[] data = new byte[40];
			// Bytes 3 to 15 carry the same 13-byte layout the read path decodes.
			data[0] = 0x04; //BATH
			data[1] = 0x8D;
			data[2] = 0x0c;
			data[3] = 0x01; //volume priority (0-vol 1-temp)
			data[4] = 0x01; //nominal temp
			
			// The flags share byte 4 with its 0x01 base: with both boxes checked it becomes 0x01 |
			// 0x20 | 0x40 = 0x61.
			if (chkDutyFlush.Checked == true)
				data[4] = (byte)(data[4] | (byte)0x20);
			if (chkDisinfect.Checked == true)
				data[4] = (byte)(data[4] | (byte)0x40);

			// Each temperature becomes two bytes through formatTempFC, at offsets 5, 7 and 9, in
			// the display scale given by tempScale.
			Array.Copy(u.formatTempFC((decimal)nmrMax.Value, tempScale), 0, data, 5, 2); //max temp
			Array.Copy(u.formatTempFC((decimal)nmrMin.Value, tempScale), 0, data, 7, 2); //min temp
			Array.Copy(u.formatTempFC((decimal)nmrDefault.Value, tempScale), 0, data, 9, 2); //default temp
			
			data[11] = 0x00;
			data[12] = 0x00; //default volume (not used)
			data[13] = 0x00; //speed limit 0-9
			data[14] = 0x00; //minimum on time

			if (chkFullCold.Checked == true)
				data[15] = 0x01;
			else
				data[15] = 0x00;
			
			// Frame bytes 3..15 land in bathData 0..12, so the flags byte data[4] becomes
			// bathData[1] and the max, min and default pairs become bathData[2..7]. This matches
			// the layout the read path decodes, and full cold data[15] becomes bathData[12].
			// bathData may be the array Form1.bath holds, so the copy goes into a new one, which
			// Form1.bath takes only when the valve has taken the frame.
			bathData = (byte[])bathData.Clone();
			Array.Copy(data, 3, bathData, 0, 13);

			Form1 f = new Form1();

			// On failure bathData keeps the new values, but Form1.bath and dirtyData stay as they
			// were, so closing still prompts.
			if (f.sendData(data))
			{
				txtSending.Text = "OK";
				Form1.bath = bathData;
				dirtyData = false;
			}

			else
				txtSending.Text = rm.GetString("strFail");
		}

		/// <summary>
		/// Marks the data dirty, then keeps the default's upper limit on max, max at least three
		/// above min, and the default no higher than max.
		/// </summary>
		private void nmrMax_ValueChanged(object sender, System.EventArgs e)
		{
			dirtyData = true;
			if (writing == true)
			{
				nmrDefault.Maximum = nmrMax.Value;
				// Example: with min 35 and max lowered to 36, max becomes 38; that assignment
				// re-enters this handler, which finds 38 >= 38 and stops.
				if (nmrMax.Value < (nmrMin.Value + 3))
					nmrMax.Value = nmrMin.Value + 3;
				if (nmrDefault.Value > nmrMax.Value)
					nmrDefault.Value = nmrMax.Value;
			}
		}

		/// <summary>
		/// Mirror of nmrMax_ValueChanged: min stays at least three below max and the default is
		/// pulled back inside both limits.
		/// </summary>
		private void nmrMin_ValueChanged(object sender, System.EventArgs e)
		{
			dirtyData = true;
			if (writing == true)
			{
				nmrDefault.Minimum = nmrMin.Value;
				// Example: with max 45 and min raised to 44, min becomes 42, and a default of 40
				// is raised to 42.
				if (nmrMin.Value > (nmrMax.Value - 3))
					nmrMin.Value = nmrMax.Value - 3;
				if (nmrDefault.Value < nmrMin.Value)
					nmrDefault.Value = nmrMin.Value;
				if (nmrDefault.Value > nmrMax.Value)
					nmrDefault.Value = nmrMax.Value;
			}
		}

		/// <summary>
		/// Also wired to chkFullCold.CheckStateChanged, so toggling full cold marks the data dirty
		/// as well.
		/// </summary>
		private void nmrDefault_ValueChanged(object sender, System.EventArgs e)
		{
			dirtyData = true;
		}



		private void Bath_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ResourceManager rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			if (dirtyData) 
			{
				DialogResult result = MessageBox.Show(rm.GetString("strDirtyData"),rm.GetString("strWarning"),MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question,MessageBoxDefaultButton.Button1);
				if (result == DialogResult.Yes) 
				{
					// Yes keeps the form open and writes, so the user must close it again. No lets
					// it close without writing, and Cancel keeps it open.
					e.Cancel = true;
					btnWrite_Click(sender, e);
				} 
				else if (result == DialogResult.Cancel) 
				{
					e.Cancel = true;
				} 
			}
		}

		private void chkDisinfect_CheckStateChanged(object sender, System.EventArgs e)
		{
			ResourceManager rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			// Checking is refused once the form is shown if bit 0x40 of Form1.volatileValveData[0]
			// is clear.
			if (chkDisinfect.Checked == true && initialised == true && (byte)(Form1.volatileValveData[0] & (byte)0x40) != 0x40)
			{
				MessageBox.Show(rm.GetString("strDisinfectCheck"),rm.GetString("strWarning"));
				// Unchecking re-enters this handler with Checked false, which only marks the data
				// dirty.
				chkDisinfect.Checked = false;
			}
			dirtyData = true;
		}

		private void chkDutyFlush_CheckStateChanged(object sender, System.EventArgs e)
		{
			ResourceManager rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			// Same rule as disinfection, tested on bit 0x20.
			if (chkDutyFlush.Checked == true && initialised == true && (byte)(Form1.volatileValveData[0] & (byte)0x20) != 0x20)
			{
				MessageBox.Show(rm.GetString("strDutyCheck"),rm.GetString("strWarning"));
				chkDutyFlush.Checked = false;
			}
			dirtyData = true;
		}

		private void Bath_GotFocus(object sender, System.EventArgs e)
		{
			// Arms the flag warnings only after construction has finished setting the boxes.
			initialised = true;
		}
	}
}
