/*
 * Edits a single calibration value from 0 to 255 in a numeric box and exchanges it with a device
 * through a Form1 instance. Read fetches data and shows its first byte. Write sends a four-byte
 * command after the user confirms. The dirtyData flag is set by any change to the box and cleared
 * at construction or after a successful write, and the Closing handler checks it to offer a write
 * before the window shuts. Form1.calibration seeds the box and is updated only after a send
 * succeeds.
 */
namespace IRDABeamer
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Resources;
    using System.ComponentModel;

    public class Algorithm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button btnRead;
        private System.Windows.Forms.Button btnWrite;
        private System.Windows.Forms.TextBox txtSending;
        private System.Windows.Forms.NumericUpDown nmrSlotStart;
        private System.Windows.Forms.Label lblCalibrationNo;
        private System.Windows.Forms.Label lblCalibration;
        // Flag to know if any data is save properly
        bool dirtyData;


        public Algorithm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            ResourceManager app_strings = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
            this.lblCalibration.Text = app_strings.GetString("strValveCal");
            this.lblCalibrationNo.Text = app_strings.GetString("strCalNo");
            this.btnRead.Text = app_strings.GetString("strRead");
            this.btnWrite.Text = app_strings.GetString("strWrite");
            this.Text = Form1.strLocation;
            // The value must lie within the box's range, from the default Minimum of 0 to the
            // Maximum of 255 set in InitializeComponent, or NumericUpDown throws an exception.
            this.nmrSlotStart.Value = Convert.ToDecimal(Form1.calibration);
            // Setting the box's Value above raises ValueChanged, which sets dirtyData, so the flag
            // is reset here; without this line a freshly opened form would report unsaved changes.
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
    
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Algorithm));
            this.btnRead = new System.Windows.Forms.Button();
            this.btnWrite = new System.Windows.Forms.Button();
            this.txtSending = new System.Windows.Forms.TextBox();
            this.lblCalibrationNo = new System.Windows.Forms.Label();
            this.nmrSlotStart = new System.Windows.Forms.NumericUpDown();
            this.lblCalibration = new System.Windows.Forms.Label();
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
            // lblCalibrationNo
            // 
            this.lblCalibrationNo.Enabled = ((bool)(resources.GetObject("lblCalibrationNo.Enabled")));
            this.lblCalibrationNo.Font = ((System.Drawing.Font)(resources.GetObject("lblCalibrationNo.Font")));
            this.lblCalibrationNo.Location = ((System.Drawing.Point)(resources.GetObject("lblCalibrationNo.Location")));
            this.lblCalibrationNo.Size = ((System.Drawing.Size)(resources.GetObject("lblCalibrationNo.Size")));
            this.lblCalibrationNo.Text = resources.GetString("lblCalibrationNo.Text");
            this.lblCalibrationNo.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblCalibrationNo.TextAlign")));
            this.lblCalibrationNo.Visible = ((bool)(resources.GetObject("lblCalibrationNo.Visible")));
            // 
            // nmrSlotStart
            // 
            this.nmrSlotStart.Enabled = ((bool)(resources.GetObject("nmrSlotStart.Enabled")));
            this.nmrSlotStart.Location = ((System.Drawing.Point)(resources.GetObject("nmrSlotStart.Location")));
            this.nmrSlotStart.Maximum = new decimal(new int[] {
                                                                  255,
                                                                  0,
                                                                  0,
                                                                  0});
            this.nmrSlotStart.Size = ((System.Drawing.Size)(resources.GetObject("nmrSlotStart.Size")));
            this.nmrSlotStart.Visible = ((bool)(resources.GetObject("nmrSlotStart.Visible")));
            this.nmrSlotStart.ValueChanged += new System.EventHandler(this.nmrSlotStart_ValueChanged);
            // 
            // lblCalibration
            // 
            this.lblCalibration.Enabled = ((bool)(resources.GetObject("lblCalibration.Enabled")));
            this.lblCalibration.Font = ((System.Drawing.Font)(resources.GetObject("lblCalibration.Font")));
            this.lblCalibration.Location = ((System.Drawing.Point)(resources.GetObject("lblCalibration.Location")));
            this.lblCalibration.Size = ((System.Drawing.Size)(resources.GetObject("lblCalibration.Size")));
            this.lblCalibration.Text = resources.GetString("lblCalibration.Text");
            this.lblCalibration.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblCalibration.TextAlign")));
            this.lblCalibration.Visible = ((bool)(resources.GetObject("lblCalibration.Visible")));
            // 
            // Algorithm
            // 
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.Controls.Add(this.lblCalibration);
            this.Controls.Add(this.nmrSlotStart);
            this.Controls.Add(this.lblCalibrationNo);
            this.Controls.Add(this.txtSending);
            this.Controls.Add(this.btnWrite);
            this.Controls.Add(this.btnRead);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Text = resources.GetString("$this.Text");
            this.Visible = ((bool)(resources.GetObject("$this.Visible")));
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Algorithm_Closing);
        }
        #endregion

        private void btnRead_Click(object sender, System.EventArgs e)
        {
            ResourceManager app_strings = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
            this.txtSending.Text = app_strings.GetString("strReading");
            // Read the calibration value from the device.
            byte [] bytesRecibidos = new byte[40];
            Form1 app = new Form1();
            // The returned array replaces the one allocated above, and only its first element is
            // taken as the calibration value.
            bytesRecibidos = app.fetchData(0, 21);
            // getSuccess is asked of the same Form1 instance that performed the fetch, so the
            // status describes this read.
            if (!app.getSuccess())
            {
                this.txtSending.Text = app_strings.GetString("strFail");
                return;
            }
            else
            {
                // This assignment also raises ValueChanged and so sets dirtyData.
                this.nmrSlotStart.Value = Convert.ToDecimal(bytesRecibidos[0]);
            }
            this.txtSending.Text = "OK";
        }

        private void btnWrite_Click(object sender, System.EventArgs e)
        {
            ResourceManager app_strings = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
            this.lblCalibration.Text = app_strings.GetString("strValveCal");
            // The message places the current box value between two localized fragments; choosing
            // Cancel leaves both the device and the form state untouched.
            DialogResult result = MessageBox.Show(app_strings.GetString("strCalMess") + 
                                                    this.nmrSlotStart.Value + 
                                                    app_strings.GetString("strCalMess2"), 
                                                    app_strings.GetString("strCalTitle"), 
                                                    MessageBoxButtons.OKCancel, 
                                                    MessageBoxIcon.Warning, 
                                                    MessageBoxDefaultButton.Button1);
            if (result == DialogResult.OK)
            {
                this.txtSending.Text = app_strings.GetString("strWriting");
                // Create array of bytes to send to the device
                byte [] writeBytes = new byte[40];
                // Bytes 0 to 2 are fixed leading bytes, and byte 3 carries the value; the other 36
                // bytes of the buffer stay zero.
                writeBytes[0] = 0x00;
                writeBytes[1] = 0x95;
                writeBytes[2] = 0x01;
                // The box's Maximum of 255 keeps this value within byte range.
                writeBytes[3] = Convert.ToByte(this.nmrSlotStart.Value);
                // Form1.calibration takes the new value only once the valve has taken it.
                Form1 app = new Form1();
                if (app.sendData(writeBytes))
                {
                    // The shared calibration and the dirty flag change only on success, so after a
                    // failed send the edit stays marked unsaved.
                    Form1.calibration = writeBytes[3];
                    this.txtSending.Text = "OK";
                    dirtyData = false;
                }
                else
                {
                    this.txtSending.Text = app_strings.GetString("strFail");
                }
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// With unsaved edits, Yes cancels the close and runs the write, so the window stays open
        /// and the user must close it again. No lets it close without writing, and Cancel keeps it
        /// open.
        /// </summary>
        private void Algorithm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ResourceManager app_strings = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
            if (dirtyData)
            {
                DialogResult result = MessageBox.Show(app_strings.GetString("strDirtyData"), 
                                                    app_strings.GetString("strWarning"), 
                                                    MessageBoxButtons.YesNoCancel, 
                                                    MessageBoxIcon.Question, 
                                                    MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Yes)
                {
                    e.Cancel = true;
                    // The write handler shows its own confirmation, so choosing Yes here still
                    // asks once more before anything is sent.
                    btnWrite_Click(sender, e);
                }
                else if (result == DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        private void nmrSlotStart_ValueChanged(object sender, System.EventArgs e)
        {
            dirtyData = true;
        }
    }
}
