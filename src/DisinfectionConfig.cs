/*
 * Edits a disinfection profile on a form. Values arrive as a byte block and are shown in Celsius,
 * or in Fahrenheit for the en-US culture; they leave as a packet built from the controls.
 * dataDisplay fills the controls from Form1.disinfectionConfig when the form opens, and from a
 * Form1.fetchData reply on Read. The ValueChanged handlers then clamp temperatures and times
 * against each other and mark the data dirty. On Write, checkData vets the values, Exponential or
 * Standard yields the points along with noDataPoints and target, and btnWrite_Click packs, sends
 * and copies the bytes back into Form1.disinfectionConfig.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Globalization;
using System.Windows.Forms;

namespace IRDABeamer
{
   /// <summary>
   /// Temperatures show in °F only when the culture name is exactly en-US and in °C for every other
   /// culture, so each place that reads or sets a temperature branches on lang.
   /// </summary>
   public class DisinfectionConfig : System.Windows.Forms.Form
   {
      /// <summary>
      /// Compared with bit 0 of type, which is set for the exponential profile; the temperature
      /// handlers keep lower ≤ upper only when it matches.
      /// </summary>
      const int DUTCH_RULE = 1;
      /// <summary>
      /// Largest allowed upper-minus-lower span in °C; MAX_SPAN_F is the same span in °F (20 × 9/5
      /// = 36).
      /// </summary>
      const int MAX_SPAN = 20;
      const int MAX_SPAN_F = 36;

      /// <summary>
      /// The °F limits are the °C limits converted: 85 °C × 9/5 + 32 = 185, and 60 °C gives 140.
      /// </summary>
      const int MAX_F = 185;
      const int MIN_F = 140;
      const int DEFAULT_F = 158;

      const int MAX_C = 85;
      const int MIN_C = 60;
      const int DEFAULT_C = 60;

      /// <summary>
      /// Fallback values in minutes that dataDisplay loads when decoding fails.
      /// </summary>
      const int DEFAULT_TIME = 5;
      const int DEFAULT_MAX_TIME = 10;
      const int DEFAULT_WARMUP_TIME = 2;
      const int DEFAULT_MAX_C = 70;
      const int DEFAULT_MAX_F = 158;

      private System.Windows.Forms.TextBox txtSending;
      private System.Windows.Forms.Button btnWrite;
      private System.Windows.Forms.Label lblTitle;
      private System.Windows.Forms.Label lblTemperatures;
      private System.Windows.Forms.Label lblTopTemp;
      private System.Windows.Forms.Label lblTimes;
      private System.Windows.Forms.Label lblTimeout;
      private System.Windows.Forms.Label lblWarmup;
      private System.Windows.Forms.CheckBox chkFlow;
      private System.Windows.Forms.Label lblType;
      private System.Windows.Forms.Label lblFlow;
      private System.Windows.Forms.Button btnRead;
      /// <summary>
      /// Bit 0 set means exponential profile and bit 7 set means reduced flow; btnWrite_Click
      /// rebuilds it from the combo box and check box before sending.
      /// </summary>
      private byte type; 
      private byte flow;
      /// <summary>
      /// tempLower and tempUpper hold °C even when the controls show °F; Exponential takes its
      /// point count from their difference.
      /// </summary>
      private byte tempLower;
      private byte tempUpper;
      private byte timeOut;
      private byte warmUp;
      private byte timeLower;
      private byte timeUpper;
      private byte coeff_1;
      private byte coeff_2;
      /// <summary>
      /// Set by Exponential or Standard, multiplied by 1.1 in place before sending, and divided by
      /// 1.1 again when a block is loaded.
      /// </summary>
      private int target;
      private System.Windows.Forms.NumericUpDown nmrUpperTemp;
      private System.Windows.Forms.NumericUpDown nmrWarmupTime;
      private System.Windows.Forms.NumericUpDown nmrMaxTime;
      private System.Windows.Forms.NumericUpDown nmrLowerTime;
      private System.Windows.Forms.NumericUpDown nmrLowerTemp;
      private System.Windows.Forms.ComboBox cboType;
      /// <summary>
      /// Set by Exponential or Standard; it is both the copy length for the points and the count
      /// byte in the packet.
      /// </summary>
      private byte noDataPoints;
      private static byte[] recdData;
      /// <summary>
      /// Set by every value handler and cleared after a load or a successful write; the Closing
      /// handler asks before discarding.
      /// </summary>
      private bool dirtyData;
      /// <summary>
      /// True while dataDisplay fills the controls, so nmrUpperTemp_ValueChanged and the second
      /// half of nmrLowerTemp_ValueChanged leave the loaded values alone.
      /// </summary>
      private bool initialising;
      private string lang;

      /// <summary>
      /// Sets the localized texts, then loads the controls from the block held in
      /// Form1.disinfectionConfig.
      /// </summary>
      public DisinfectionConfig()
      {

         InitializeComponent();
         System.Resources.ResourceManager res_man = new System.Resources.ResourceManager("IrDABeamer.WinFormStrings", typeof(IRDABeamer.Form1).Assembly);
	 lang = CultureInfo.CurrentCulture.Name;

         this.Text = Form1.strLocation;
         btnRead.Text = res_man.GetString("strRead");
         btnWrite.Text = res_man.GetString("strWrite");
         lblTitle.Text = res_man.GetString("strDisinfectionConfiguration");
         lblTimes.Text = res_man.GetString("strMinTime");
         lblWarmup.Text = res_man.GetString("strWarmup");
         lblTimeout.Text = res_man.GetString("strTimeout");
         lblType.Text = res_man.GetString("strType");
         lblFlow.Text = res_man.GetString("strFlow");
         lblTopTemp.Text = res_man.GetString("strTop");
         chkFlow.Text = res_man.GetString("strReduced");
         cboType.Items.Add(res_man.GetString("strDisConfigStd"));
         cboType.Items.Add(res_man.GetString("strDisConfigExp"));

         // initialising is still false here, so this runs cboType_SelectedIndexChanged, which sets
         // type to 0, hides the upper temperature and marks the data dirty; dirtyData is cleared
         // after the load below.
         cboType.SelectedIndex = 0;


         this.Text = Form1.strLocation;

         // Filling the controls fires their handlers, which would otherwise clamp against the
         // previous values and mark the form changed; the flag holds off the temperature handlers,
         // and dirtyData is reset afterwards because the other handlers still set it.
         initialising = true;
         dataDisplay(IRDABeamer.Form1.disinfectionConfig);
         dirtyData = false;

         initialising = false;
      }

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
         this.txtSending = new System.Windows.Forms.TextBox();
         this.btnWrite = new System.Windows.Forms.Button();
         this.btnRead = new System.Windows.Forms.Button();
         this.lblTitle = new System.Windows.Forms.Label();
         this.nmrUpperTemp = new System.Windows.Forms.NumericUpDown();
         this.nmrWarmupTime = new System.Windows.Forms.NumericUpDown();
         this.nmrMaxTime = new System.Windows.Forms.NumericUpDown();
         this.nmrLowerTime = new System.Windows.Forms.NumericUpDown();
         this.nmrLowerTemp = new System.Windows.Forms.NumericUpDown();
         this.lblTemperatures = new System.Windows.Forms.Label();
         this.lblTopTemp = new System.Windows.Forms.Label();
         this.lblTimes = new System.Windows.Forms.Label();
         this.lblTimeout = new System.Windows.Forms.Label();
         this.lblWarmup = new System.Windows.Forms.Label();
         this.chkFlow = new System.Windows.Forms.CheckBox();
         this.lblType = new System.Windows.Forms.Label();
         this.lblFlow = new System.Windows.Forms.Label();
         this.cboType = new System.Windows.Forms.ComboBox();
         // 
         // txtSending
         // 
         this.txtSending.Location = new System.Drawing.Point(80, 232);
         this.txtSending.Size = new System.Drawing.Size(72, 20);
         this.txtSending.Text = "";
         // 
         // btnWrite
         // 
         this.btnWrite.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
         this.btnWrite.Location = new System.Drawing.Point(136, 264);
         this.btnWrite.Size = new System.Drawing.Size(72, 24);
         this.btnWrite.Click += new System.EventHandler(this.btnWrite_Click);
         // 
         // btnRead
         // 
         this.btnRead.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
         this.btnRead.Location = new System.Drawing.Point(32, 264);
         this.btnRead.Size = new System.Drawing.Size(72, 24);
         this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
         // 
         // lblTitle
         // 
         this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
         this.lblTitle.Location = new System.Drawing.Point(8, 2);
         this.lblTitle.Size = new System.Drawing.Size(224, 24);
         this.lblTitle.Text = "Disinfection Configuration";
         this.lblTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
         // 
         // nmrUpperTemp
         // 
         this.nmrUpperTemp.Location = new System.Drawing.Point(168, 202);
         this.nmrUpperTemp.Maximum = new System.Decimal(new int[] {
                                                                     120,
                                                                     0,
                                                                     0,
                                                                     0});
         this.nmrUpperTemp.Size = new System.Drawing.Size(56, 20);
         this.nmrUpperTemp.Value = new System.Decimal(new int[] {
                                                                   65,
                                                                   0,
                                                                   0,
                                                                   0});
         this.nmrUpperTemp.Visible = false;
         this.nmrUpperTemp.ValueChanged += new System.EventHandler(this.nmrUpperTemp_ValueChanged);
         // 
         // nmrWarmupTime
         // 
         this.nmrWarmupTime.Location = new System.Drawing.Point(176, 96);
         this.nmrWarmupTime.Maximum = new System.Decimal(new int[] {
                                                                     25,
                                                                     0,
                                                                     0,
                                                                     0});
         this.nmrWarmupTime.Minimum = new System.Decimal(new int[] {
                                                                     1,
                                                                     0,
                                                                     0,
                                                                     0});
         this.nmrWarmupTime.Size = new System.Drawing.Size(48, 20);
         this.nmrWarmupTime.Value = new System.Decimal(new int[] {
                                                                   2,
                                                                   0,
                                                                   0,
                                                                   0});
         this.nmrWarmupTime.ValueChanged += new System.EventHandler(this.nmrWarmupTime_ValueChanged);
         // 
         // nmrMaxTime
         // 
         this.nmrMaxTime.Location = new System.Drawing.Point(176, 128);
         this.nmrMaxTime.Maximum = new System.Decimal(new int[] {
                                                                   59,
                                                                   0,
                                                                   0,
                                                                   0});
         this.nmrMaxTime.Size = new System.Drawing.Size(48, 20);
         this.nmrMaxTime.Value = new System.Decimal(new int[] {
                                                                15,
                                                                0,
                                                                0,
                                                                0});
         this.nmrMaxTime.ValueChanged += new System.EventHandler(this.nmrMaxTime_ValueChanged);
         // 
         // nmrLowerTime
         // 
         this.nmrLowerTime.Location = new System.Drawing.Point(176, 64);
         this.nmrLowerTime.Maximum = new System.Decimal(new int[] {
                                                                    59,
                                                                    0,
                                                                    0,
                                                                    0});
         this.nmrLowerTime.Minimum = new System.Decimal(new int[] {
                                                                    1,
                                                                    0,
                                                                    0,
                                                                    0});
         this.nmrLowerTime.Size = new System.Drawing.Size(48, 20);
         this.nmrLowerTime.Value = new System.Decimal(new int[] {
                                                                  10,
                                                                  0,
                                                                  0,
                                                                  0});
         this.nmrLowerTime.ValueChanged += new System.EventHandler(this.nmrLowerTime_ValueChanged);
         // 
         // nmrLowerTemp
         // 
         this.nmrLowerTemp.Location = new System.Drawing.Point(168, 32);
         this.nmrLowerTemp.Maximum = new System.Decimal(new int[] {
                                                                    120,
                                                                    0,
                                                                    0,
                                                                    0});
         this.nmrLowerTemp.Size = new System.Drawing.Size(56, 20);
         this.nmrLowerTemp.Value = new System.Decimal(new int[] {
                                                                  60,
                                                                  0,
                                                                  0,
                                                                  0});
         this.nmrLowerTemp.ValueChanged += new System.EventHandler(this.nmrLowerTemp_ValueChanged);
         // 
         // lblTemperatures
         // 
         this.lblTemperatures.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
         this.lblTemperatures.Location = new System.Drawing.Point(8, 32);
         this.lblTemperatures.Size = new System.Drawing.Size(152, 16);
         this.lblTemperatures.Text = "Min. Temp. C";
         this.lblTemperatures.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // lblTopTemp
         // 
         this.lblTopTemp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
         this.lblTopTemp.Location = new System.Drawing.Point(8, 202);
         this.lblTopTemp.Size = new System.Drawing.Size(152, 16);
         this.lblTopTemp.Text = "Upper Temp.";
         this.lblTopTemp.TextAlign = System.Drawing.ContentAlignment.TopRight;
         this.lblTopTemp.Visible = false;
         // 
         // lblTimes
         // 
         this.lblTimes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
         this.lblTimes.Location = new System.Drawing.Point(8, 64);
         this.lblTimes.Size = new System.Drawing.Size(160, 16);
         this.lblTimes.Text = "Min. Time(mins)";
         this.lblTimes.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // lblTimeout
         // 
         this.lblTimeout.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
         this.lblTimeout.Location = new System.Drawing.Point(8, 128);
         this.lblTimeout.Size = new System.Drawing.Size(160, 16);
         this.lblTimeout.Text = "Max. Duration (mins)";
         this.lblTimeout.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // lblWarmup
         // 
         this.lblWarmup.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
         this.lblWarmup.Location = new System.Drawing.Point(8, 96);
         this.lblWarmup.Size = new System.Drawing.Size(160, 16);
         this.lblWarmup.Text = "Max Warmup (mins)";
         this.lblWarmup.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // chkFlow
         // 
         this.chkFlow.Checked = true;
         this.chkFlow.CheckState = System.Windows.Forms.CheckState.Checked;
         this.chkFlow.Location = new System.Drawing.Point(8, 176);
         this.chkFlow.Size = new System.Drawing.Size(96, 16);
         this.chkFlow.Text = "Reduced";
         this.chkFlow.CheckStateChanged += new System.EventHandler(this.chkFlow_CheckStateChanged);
         // 
         // lblType
         // 
         this.lblType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
         this.lblType.Location = new System.Drawing.Point(96, 156);
         this.lblType.Size = new System.Drawing.Size(88, 16);
         this.lblType.Text = "Type";
         this.lblType.TextAlign = System.Drawing.ContentAlignment.TopCenter;
         // 
         // lblFlow
         // 
         this.lblFlow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
         this.lblFlow.Location = new System.Drawing.Point(8, 156);
         this.lblFlow.Size = new System.Drawing.Size(88, 16);
         this.lblFlow.Text = "Flow";
         // 
         // cboType
         // 
         this.cboType.Location = new System.Drawing.Point(112, 172);
         this.cboType.Size = new System.Drawing.Size(120, 21);
         this.cboType.SelectedIndexChanged += new System.EventHandler(this.cboType_SelectedIndexChanged);
         // 
         // DisinfectionConfig
         // 
         this.ClientSize = new System.Drawing.Size(234, 288);
         this.Controls.Add(this.cboType);
         this.Controls.Add(this.chkFlow);
         this.Controls.Add(this.lblFlow);
         this.Controls.Add(this.lblType);
         this.Controls.Add(this.lblWarmup);
         this.Controls.Add(this.lblTimeout);
         this.Controls.Add(this.lblTimes);
         this.Controls.Add(this.lblTopTemp);
         this.Controls.Add(this.lblTemperatures);
         this.Controls.Add(this.nmrLowerTemp);
         this.Controls.Add(this.nmrLowerTime);
         this.Controls.Add(this.nmrMaxTime);
         this.Controls.Add(this.nmrWarmupTime);
         this.Controls.Add(this.nmrUpperTemp);
         this.Controls.Add(this.lblTitle);
         this.Controls.Add(this.txtSending);
         this.Controls.Add(this.btnWrite);
         this.Controls.Add(this.btnRead);
         this.Text = "DisinfectionConfig";
         this.Closing += new System.ComponentModel.CancelEventHandler(this.DisinfectionConfig_Closing);
      }
      #endregion

      /// <summary>
      /// Fetches a block through a new Form1 and reloads the controls from it; on failure only the
      /// status box changes and the controls keep their values.
      /// </summary>
      private void btnRead_Click(object sender, System.EventArgs e)
      {
         System.Resources.ResourceManager res_man = new System.Resources.ResourceManager("IrDABeamer.WinFormStrings", typeof(IRDABeamer.Form1).Assembly);
         this.txtSending.Text = (string)(res_man.GetString("strReading"));
         byte[] recdData = new byte[40];
         Form1 form1 = new Form1();
         // dataDisplay reads this reply with type at 0, °C temperatures at 2 and 3, maximum and
         // warmup minutes at 4 and 5, target at 6–7 and the first two points at 8 and 9.
         recdData = form1.fetchData(0, 24);
         if (!form1.getSuccess())
         {
            this.txtSending.Text = (string)(res_man.GetString("strFail"));
            return;
         }
         this.txtSending.Text = "OK";
	 // Ranges are set before loading so the values fit: 140–185 in °F, 60–85 in °C.
	 if (lang == "en-US") {
            nmrLowerTemp.Maximum = MAX_F;
            nmrLowerTemp.Minimum = MIN_F;
            nmrUpperTemp.Minimum = MIN_F;
            nmrUpperTemp.Maximum = MAX_F;
	 } else {
            nmrLowerTemp.Minimum = 60;
            nmrUpperTemp.Minimum = 60;
            nmrLowerTemp.Maximum = MAX_C;
            nmrUpperTemp.Maximum = MAX_C;
	 }

         // As in the constructor, the handlers leave the values being loaded as read.
         initialising = true;
         dataDisplay(recdData);
         dirtyData = false;
         initialising = false;
      }

      /// <summary>
      /// If checkData rejects the values, only the status text changes. Otherwise it builds a
      /// 40-byte packet: 0 and 152 at 0–1, a length at 2, the type byte at 3, the point count at 4,
      /// °C lower and upper at 5–6, maximum and warmup minutes at 7–8, target big-endian at 9–10,
      /// then the points from 11.
      /// </summary>
      private void btnWrite_Click(object sender, System.EventArgs e)
      {
         System.Resources.ResourceManager res_man = new System.Resources.ResourceManager("IrDABeamer.WinFormStrings", typeof(IRDABeamer.Form1).Assembly);

         this.txtSending.Text = (string)(res_man.GetString("strWriting"));
         byte[] sendData = new byte[40];
         if (checkData())
         {
            if (cboType.SelectedIndex == 1)
               type = 1;	      //1 = exponential decreasing
            else
               type = 0;	      //0 = standard
            flow = 0;
            if (chkFlow.Checked)
               flow = 0x80;
            // Joins the profile in bit 0 with the reduced-flow bit 7; exponential with reduced
            // flow gives 0x81.
            type = (byte)(type | flow);
            sendData[0] = 0;
            sendData[1] = (byte)(152); 	 // 0x98
            sendData[3] = type;
	    if (lang == "en-US") {
               // Decimal division, then a cast that truncates: 150 °F gives 118 × 5 / 9 = 65.55…,
               // sent as 65.
               sendData[5] = (byte)((nmrLowerTemp.Value-32)*5/9); //convert temperatures F -> C	rounding down for safety
               sendData[6] = (byte)((nmrUpperTemp.Value-32)*5/9);
            } else {
               sendData[5] = (byte)nmrLowerTemp.Value;
               sendData[6] = (byte)nmrUpperTemp.Value;
	    }
            sendData[7] = (byte)nmrMaxTime.Value;
            sendData[8] = (byte)(nmrWarmupTime.Value);
            // Exponential or Standard must run before bytes 2, 4, 9 and 10 are set, because they
            // set noDataPoints and target.
            if (cboType.SelectedIndex == 1)     // Exponential
            {  System.Array.Copy(Exponential(), 0, sendData, 11, noDataPoints); }
            else   // Standard
            {  System.Array.Copy(Standard(), 0, sendData, 11, noDataPoints); }
            sendData[4] = (byte)(noDataPoints);
            // Counts the bytes from index 3 on: the eight fixed bytes at 3–10 plus the points.
            sendData[2] = (byte)(8 + noDataPoints);
            // With Standard and a 10-minute lower time, target 5000 becomes 5500, which is sent as
            // 0x15, 0x7C.
            target = (int)(target * 1.1);               // *1.1 for safety factor
            sendData[9] = (byte)(target >> 8);
            sendData[10] = (byte)(target & 0xFF);

            Form1 form1 = new Form1();
            if (form1.sendData(sendData))
            {
               this.txtSending.Text = (string)("OK");
               dirtyData = false;
               // Keeps the shared block in step with what was sent; its offsets are the packet's
               // offsets minus 3, which is the layout dataDisplay reads.
               System.Array.Copy(sendData, 3, Form1.disinfectionConfig, 0, Form1.disinfectionConfig.Length);
            }
            else
               this.txtSending.Text = (string)(res_man.GetString("strFail"));
         }
      }



      /// <summary>
      /// Decodes a block laid out like Form1.disinfectionConfig into the controls. Any exception
      /// inside the try falls back to defaults after a warning, for example a value outside a
      /// control's range, or a zero at index 8 that makes the lower-time division throw.
      /// </summary>
      private void dataDisplay(byte[] data)
      {
         System.Resources.ResourceManager res_man = new System.Resources.ResourceManager("IrDABeamer.WinFormStrings", typeof(IRDABeamer.Form1).Assembly);
         this.type = data[0];            // bit 0: exponential decreasing, bit 7: reduced flow
         // When this changes the selection, cboType_SelectedIndexChanged runs and sets type to 1
         // or 0.
         if ((int)(data[0] & 0x01) == 1)                     // Exponential
         {
            cboType.SelectedIndex = 1;
            lblTopTemp.Visible = true;
            nmrUpperTemp.Visible = true;
         }
         else                                                // Standard
         {
            cboType.SelectedIndex = 0;
            lblTopTemp.Visible = false;
            nmrUpperTemp.Visible = false;
         }
         if ((int)(data[0] & 0x80) == 0x80)                  // Reduced
            chkFlow.Checked = true;
         else                                                // Standard or not defined
            chkFlow.Checked = false;
         try
         {
            if (lang == "en-US") {
               lblTemperatures.Text = (string)(res_man.GetString("strMinTempF"));
               lblTopTemp.Text = (string)(res_man.GetString("strTopF"));
               // Maximum is raised before the values are assigned because the designer limit of
               // 120 is below the °F readings; 65 °C shows as 65 × 9 / 5 + 32 = 149 °F.
               nmrUpperTemp.Maximum = MAX_F;
               nmrLowerTemp.Maximum = MAX_F;           // set higher than default to accept all data
               nmrUpperTemp.Value = data[3] * 9 / 5 + 32;
               nmrLowerTemp.Value = data[2] * 9 / 5 + 32;   // convert from C to F
               nmrLowerTemp.Minimum = MIN_F;
               nmrUpperTemp.Minimum = MIN_F;

            } else {
               lblTemperatures.Text = (string)(res_man.GetString("strMinTemp"));
               lblTopTemp.Text = (string)(res_man.GetString("strTop"));
               nmrLowerTemp.Minimum = 60;
               nmrUpperTemp.Minimum = 60;
               nmrUpperTemp.Value = data[3];
               nmrLowerTemp.Value = data[2];
               nmrLowerTemp.Maximum = MAX_C;
               nmrUpperTemp.Maximum = MAX_C;
            }

            // The raw °C bytes are kept so Exponential works from them even though the handlers
            // skip their own updates during the load.
            tempLower = data[2];
            tempUpper = data[3];


            // The time handlers don't check initialising, so these assignments pass through the
            // same clamps as user edits.
            nmrMaxTime.Value = data[4];  //max
            timeOut = data[4];
            nmrWarmupTime.Value = data[5];
            warmUp = data[5];
            coeff_1 = data[8];
            coeff_2 = data[9];
            // Target is big-endian at 6–7 and stored with the 1.1 factor applied, so 5500 reads
            // back as 5000.
            target = (data[6] << 8) + data[7];
            target = (int)(target / 1.1);
            // The lower time is recovered from the first point: Standard stores 250, so 5000 / (2
            // × 250) gives 10 minutes, and integer division drops any remainder.
            timeLower = (byte)(target / (2 * coeff_1));
            nmrLowerTime.Value = timeLower;

            // timeUpper comes from the second point only for the exponential profile.
            if (cboType.SelectedIndex == 1)
               timeUpper = (byte)(target / (2 * coeff_2));
            // Called only for its warnings; the result is not used here.
            checkData();
            this.Update();

         }
         catch
         {
            // Falls back to the lowest temperature, times of 5, 2 and 10 minutes, the standard
            // profile and normal flow.
            MessageBox.Show(res_man.GetString("strDataError"), res_man.GetString("strWarning"));
            if (lang == "en-US") {
               nmrLowerTemp.Value = MIN_F;
               nmrUpperTemp.Value = MIN_F;
               nmrLowerTemp.Minimum = MIN_F;
               nmrUpperTemp.Minimum = MIN_F;
            } else {
               nmrLowerTemp.Value = 60;
               nmrUpperTemp.Value = 60;
               nmrLowerTemp.Maximum = MAX_C;
               nmrUpperTemp.Maximum = MAX_C;
            }
            nmrLowerTime.Value = DEFAULT_TIME;
            nmrWarmupTime.Value = DEFAULT_WARMUP_TIME;
            nmrMaxTime.Value = DEFAULT_MAX_TIME;
            cboType.SelectedIndex = 0;
            chkFlow.Checked = false;
         }
      }



      /// <summary>
      /// Shows a warning and returns false on the first broken rule: a temperature span above 20 °C
      /// (36 °F), a lower time not below the maximum, or lower time plus warmup above the maximum.
      /// </summary>
      private bool checkData()
      {
	 if (lang == "en-US") {
            if (nmrUpperTemp.Value - nmrLowerTemp.Value > MAX_SPAN_F)
            {
               MessageBox.Show("Temperature range too high!", "Warning");
               return false;
            }
         } else {
            if (nmrUpperTemp.Value - nmrLowerTemp.Value > MAX_SPAN)
            {
               MessageBox.Show("Temperature range too high!", "Warning");
               return false;
            }
         }

         if (nmrLowerTime.Value >= nmrMaxTime.Value)
         {
            MessageBox.Show("Lower time must be less than Maximum time!", "Warning");
            return false;
         }
         if (nmrLowerTime.Value + nmrWarmupTime.Value > nmrMaxTime.Value)
         {
            MessageBox.Show("Maximum time must at least Max. Warmup time + Lower time", "Warning");
            return false;
         }
         return true;
      }



      /// <summary>
      /// Create the data for an exponential type profile
      /// </summary>
      /// <returns></returns>
      private byte[] Exponential()
      {
         // One point per whole °C from lower to upper inclusive, so a 60–65 span gives 6 points.
         noDataPoints = (byte)(tempUpper - tempLower + 1);
         byte[] secs = new byte[noDataPoints];
						//target (i.e. max) is based on lower temp and time/2
         target = (int)(500 * ((double)nmrLowerTime.Value / Math.Pow(2, 0.2d*(tempUpper - tempLower))));

         // Point i is target × 2^(0.2 i) / (2 × lower time), so the values double every 5 °C and
         // end near 250. For 60–65 °C and 10 minutes, target = 500 × 10 / 2 = 2500, the first
         // point is 2500 / 20 = 125 and the last is 2500 / 10 = 250.
         for (int i = 0; i < noDataPoints; i++)
            secs[i] = (byte)(target / (2 * ((double)nmrLowerTime.Value / (Math.Pow(2, 0.2d * i)))));
         return secs;
      }



      /// <summary>
      /// A single point of 250 with target = 500 × lower time, so 10 minutes gives 5000 before the
      /// 1.1 factor.
      /// </summary>
      private byte[] Standard()
      {
         noDataPoints = 1;
         target = (int)(500 * nmrLowerTime.Value);
         byte[] secs = new byte[noDataPoints];
         secs[0] = 250;

         return secs;
      }

      /// <summary>
      /// With unsent changes, Yes cancels the close and writes, which leaves the form open; Cancel
      /// keeps the form open; No lets it close without writing.
      /// </summary>
      private void DisinfectionConfig_Closing(object sender, System.ComponentModel.CancelEventArgs e)
      {
         System.Resources.ResourceManager res_man = new System.Resources.ResourceManager("IrDABeamer.WinFormStrings", typeof(IRDABeamer.Form1).Assembly);
         if (dirtyData)
         {
            DialogResult dlgResult;
            dlgResult = MessageBox.Show(res_man.GetString("strDirtyData"), res_man.GetString("strWarning"),
               MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (dlgResult == DialogResult.Yes)
            {
               e.Cancel = true;
               btnWrite_Click(sender, e);
            }
            else if (dlgResult == DialogResult.Cancel)
               e.Cancel = true;
         }
      }

      private void chkFlow_CheckStateChanged(object sender, System.EventArgs e)
      {
         dirtyData = true;
      }

      /// <summary>
      /// Reassigning Value inside this handler runs it again; on that pass the value is already in
      /// range, so only dirtyData is set.
      /// </summary>
      private void nmrUpperTemp_ValueChanged(object sender, System.EventArgs e)
      {
         // type carries reduced flow in bit 7 too, so only bit 0 tells the exponential profile.
         if ((type & 0x01) == DUTCH_RULE && !initialising)
         {
            if (nmrUpperTemp.Value < nmrLowerTemp.Value)
               nmrUpperTemp.Value = nmrLowerTemp.Value;
         }
         // While loading, the clamps to the lower temperature, which is still the old one, and
         // the °F to °C update are skipped, so the displayed values stay as read.
         if (!initialising)
         {
	    if (lang == "en-US") {
               if (nmrUpperTemp.Value - nmrLowerTemp.Value > MAX_SPAN_F)
                  nmrUpperTemp.Value = nmrLowerTemp.Value + MAX_SPAN_F;
               // For example, 176 °F is stored as (176 − 32) × 5 / 9 = 80 °C, and the byte cast
               // cuts any fraction.
               tempUpper = (byte)((nmrUpperTemp.Value-32)*5/9); //convert temperatures F -> C	rounding down for safety
            } else {
               if (nmrUpperTemp.Value - nmrLowerTemp.Value > MAX_SPAN)
                  nmrUpperTemp.Value = nmrLowerTemp.Value + MAX_SPAN;
               tempUpper = (byte)nmrUpperTemp.Value; 
            }
         }
         dirtyData = true;
      }

      /// <summary>
      /// The first block runs even while loading. In the standard profile the hidden upper
      /// temperature is made equal to the lower one, so both send the same value; in the
      /// exponential profile the lower is capped at the upper.
      /// </summary>
      private void nmrLowerTemp_ValueChanged(object sender, System.EventArgs e)
      {
         if ((type & 0x01) == DUTCH_RULE)
         {
            if (nmrLowerTemp.Value > nmrUpperTemp.Value)
               nmrLowerTemp.Value = nmrUpperTemp.Value;
         }
         else
            nmrUpperTemp.Value = nmrLowerTemp.Value;

         if (!initialising)
         {
	    if (lang == "en-US") {
               if (nmrUpperTemp.Value - nmrLowerTemp.Value > MAX_SPAN_F)
                  nmrLowerTemp.Value = nmrUpperTemp.Value - MAX_SPAN_F;
               tempLower = (byte)((nmrLowerTemp.Value-32)*5/9);  //convert temperatures F -> C	  rounding down for safety
	    } else {
               if (nmrUpperTemp.Value - nmrLowerTemp.Value > MAX_SPAN)
                  nmrLowerTemp.Value = nmrUpperTemp.Value - MAX_SPAN;
               tempLower = (byte)nmrLowerTemp.Value;
            }
         }
         dirtyData = true;
      }

      /// <summary>
      /// The 54 cap keeps lower + warmup + 5 within nmrMaxTime's maximum of 59. With warmup 2,
      /// lower is capped at 52 and the maximum is pushed to 59; lower 10 needs a maximum of at
      /// least 17.
      /// </summary>
      private void nmrLowerTime_ValueChanged(object sender, System.EventArgs e)
      {

         if (nmrLowerTime.Value > 54 - nmrWarmupTime.Value)
            nmrLowerTime.Value = 54 - nmrWarmupTime.Value;
         if (nmrMaxTime.Value < nmrLowerTime.Value + nmrWarmupTime.Value + 5)
            nmrMaxTime.Value = nmrLowerTime.Value + nmrWarmupTime.Value + 5;
         dirtyData = true;

      }

      /// <summary>
      /// Same clamps as nmrLowerTime_ValueChanged, with the two times swapped.
      /// </summary>
      private void nmrWarmupTime_ValueChanged(object sender, System.EventArgs e)
      {

         if (nmrWarmupTime.Value > 54 - nmrLowerTime.Value)
            nmrWarmupTime.Value = 54 - nmrLowerTime.Value;
         if (nmrMaxTime.Value < nmrLowerTime.Value + nmrWarmupTime.Value + 5)
            nmrMaxTime.Value = nmrLowerTime.Value + nmrWarmupTime.Value + 5;
         dirtyData = true;
      }

      /// <summary>
      /// Pulls a maximum that is too small back up: with lower 10 and warmup 2, entering 15 resets
      /// it to 17. These clamps keep a 5-minute margin that checkData does not require.
      /// </summary>
      private void nmrMaxTime_ValueChanged(object sender, System.EventArgs e)
      {
         if (nmrMaxTime.Value < nmrWarmupTime.Value + nmrLowerTime.Value + 5)
            nmrMaxTime.Value = nmrWarmupTime.Value + nmrLowerTime.Value + 5;
         dirtyData = true;
      }

      /// <summary>
      /// Shows the upper temperature only for the exponential profile and keeps it no lower than
      /// the lower temperature; type keeps only the profile bit, and btnWrite_Click adds the flow
      /// bit again.
      /// </summary>
      private void cboType_SelectedIndexChanged(object sender, System.EventArgs e)
      {
         if (cboType.SelectedIndex == 1) // Exponential
         {
            lblTopTemp.Visible = true;
            nmrUpperTemp.Visible = true;
            this.type = 1;
            if (nmrUpperTemp.Value < nmrLowerTemp.Value)
               nmrUpperTemp.Value = nmrLowerTemp.Value;
         }
         else
         {
            lblTopTemp.Visible = false;
            nmrUpperTemp.Visible = false;
            this.type = 0;
         }
         dirtyData = true;
      }

   }

}
