/*
 * Shows and edits two flow times, each kept in seconds as a big-endian 16-bit value in a four-byte
 * buffer: bytes 0–1 for the first outlet and bytes 2–3 for the bath. The constructor decodes that
 * buffer into minute and second spinners and shows only the outlets whose bits are set. Read
 * fetches bytes through Form1 and decodes them the same way. Write encodes the spinners into a
 * packet, copies the time bytes back into the buffer and sends the packet. Spinner edits set a
 * dirty flag, which construction, read and write clear, and closing with it set asks whether to
 * write first.
 */
namespace IRDABeamer {
    using System;
    using System.Windows.Forms;
    using System.Resources;
    using System.Drawing;

    public class ValvivelInterface : Form {
        private Button btnRead;
        private Button btnWrite;
        private TextBox txtSending;

        /// <summary>
        /// Holds the same array object as Form1.flowTimes once the outlets constructor has run, so
        /// copying into it changes that shared buffer too.
        /// </summary>
        private byte[] interfaceData;
        private Label lblOnTime;
        private Label lblBathTime;
        private Label lblSeconds;
        private Label lblMinutes;
        private NumericUpDown nmrShowerMins;
        private NumericUpDown nmrShowersecs;
        private NumericUpDown nmrBathMins;
        private NumericUpDown nmrBathSecs;

        /// <summary>
        /// Set by any spinner change; closing while it is set shows the save prompt.
        /// </summary>
        private bool dirtyData;
        private Label lblInterface;

        public ValvivelInterface() {
            InitializeComponent();
        }

        /// <summary>
        /// Bit 0x01 of outlets enables the first time and bit 0x02 the bath time; with both set the
        /// first is labelled as shower, with only 0x01 as a plain outlet.
        /// </summary>
        public ValvivelInterface(int outlets) {
            InitializeComponent();

            ResourceManager resman = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly); ;
            this.lblInterface.Text = resman.GetString("strFlowTime");
            this.lblMinutes.Text = resman.GetString("strMins");
            this.lblSeconds.Text = resman.GetString("strSecs");
            this.btnRead.Text = resman.GetString("strRead");
            this.btnWrite.Text = resman.GetString("strWrite");
            this.Text = Form1.strLocation;

            this.interfaceData = Form1.flowTimes;
            Int32 flowTime;

            if ((outlets & 0x02) == 0x02)
            {
                this.lblBathTime.Text = resman.GetString("strBath");

                // Example: bytes 0x01, 0x2C give 300 seconds, shown as 5 minutes 0 seconds; 3600
                // seconds or more would exceed the spinners' maximum of 59 and NumericUpDown would
                // throw.
                flowTime = (interfaceData[2] << 8);
                flowTime += interfaceData[3];

                nmrBathMins.Value = Convert.ToDecimal(flowTime / 60);
                nmrBathSecs.Value = Convert.ToDecimal(flowTime % 60);
            }
            else
            {
                this.lblBathTime.Visible = false;
                this.nmrBathMins.Visible = false;
                this.nmrBathSecs.Visible = false;
            }

            if ((outlets & 0x01) == 0x01)
            {
                if ((outlets & 0x02) != 0x02)
                {
                    this.lblOnTime.Text = resman.GetString("strOutlet");                    
                }
                else
                {                
                   this.lblOnTime.Text = resman.GetString("strShower");
                }

                flowTime = (interfaceData[0] << 8);
                flowTime += interfaceData[1];

                this.nmrShowerMins.Value = Convert.ToDecimal(flowTime / 60);
                this.nmrShowersecs.Value = Convert.ToDecimal(flowTime % 60);
            }
            else
            {
                this.lblOnTime.Visible = false;
                this.nmrShowerMins.Visible = false;
                this.nmrShowersecs.Visible = false;
            }

            // Setting the spinner values above raised ValueChanged and marked the data dirty, so
            // the flag is cleared only after loading.
            this.dirtyData = false;
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ValvivelInterface));
            this.btnRead = new System.Windows.Forms.Button();
            this.btnWrite = new System.Windows.Forms.Button();
            this.txtSending = new System.Windows.Forms.TextBox();
            this.lblOnTime = new System.Windows.Forms.Label();
            this.lblBathTime = new System.Windows.Forms.Label();
            this.lblSeconds = new System.Windows.Forms.Label();
            this.lblMinutes = new System.Windows.Forms.Label();
            this.nmrShowerMins = new System.Windows.Forms.NumericUpDown();
            this.nmrShowersecs = new System.Windows.Forms.NumericUpDown();
            this.nmrBathMins = new System.Windows.Forms.NumericUpDown();
            this.nmrBathSecs = new System.Windows.Forms.NumericUpDown();
            this.lblInterface = new System.Windows.Forms.Label();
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
            // lblOnTime
            // 
            this.lblOnTime.Enabled = ((bool)(resources.GetObject("lblOnTime.Enabled")));
            this.lblOnTime.Font = ((System.Drawing.Font)(resources.GetObject("lblOnTime.Font")));
            this.lblOnTime.Location = ((System.Drawing.Point)(resources.GetObject("lblOnTime.Location")));
            this.lblOnTime.Size = ((System.Drawing.Size)(resources.GetObject("lblOnTime.Size")));
            this.lblOnTime.Text = resources.GetString("lblOnTime.Text");
            this.lblOnTime.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblOnTime.TextAlign")));
            this.lblOnTime.Visible = ((bool)(resources.GetObject("lblOnTime.Visible")));
            // 
            // lblBathTime
            // 
            this.lblBathTime.Enabled = ((bool)(resources.GetObject("lblBathTime.Enabled")));
            this.lblBathTime.Font = ((System.Drawing.Font)(resources.GetObject("lblBathTime.Font")));
            this.lblBathTime.Location = ((System.Drawing.Point)(resources.GetObject("lblBathTime.Location")));
            this.lblBathTime.Size = ((System.Drawing.Size)(resources.GetObject("lblBathTime.Size")));
            this.lblBathTime.Text = resources.GetString("lblBathTime.Text");
            this.lblBathTime.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblBathTime.TextAlign")));
            this.lblBathTime.Visible = ((bool)(resources.GetObject("lblBathTime.Visible")));
            // 
            // lblSeconds
            // 
            this.lblSeconds.Enabled = ((bool)(resources.GetObject("lblSeconds.Enabled")));
            this.lblSeconds.Font = ((System.Drawing.Font)(resources.GetObject("lblSeconds.Font")));
            this.lblSeconds.Location = ((System.Drawing.Point)(resources.GetObject("lblSeconds.Location")));
            this.lblSeconds.Size = ((System.Drawing.Size)(resources.GetObject("lblSeconds.Size")));
            this.lblSeconds.Text = resources.GetString("lblSeconds.Text");
            this.lblSeconds.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblSeconds.TextAlign")));
            this.lblSeconds.Visible = ((bool)(resources.GetObject("lblSeconds.Visible")));
            // 
            // lblMinutes
            // 
            this.lblMinutes.Enabled = ((bool)(resources.GetObject("lblMinutes.Enabled")));
            this.lblMinutes.Font = ((System.Drawing.Font)(resources.GetObject("lblMinutes.Font")));
            this.lblMinutes.Location = ((System.Drawing.Point)(resources.GetObject("lblMinutes.Location")));
            this.lblMinutes.Size = ((System.Drawing.Size)(resources.GetObject("lblMinutes.Size")));
            this.lblMinutes.Text = resources.GetString("lblMinutes.Text");
            this.lblMinutes.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblMinutes.TextAlign")));
            this.lblMinutes.Visible = ((bool)(resources.GetObject("lblMinutes.Visible")));
            // 
            // nmrShowerMins
            // 
            this.nmrShowerMins.Enabled = ((bool)(resources.GetObject("nmrShowerMins.Enabled")));
            this.nmrShowerMins.Location = ((System.Drawing.Point)(resources.GetObject("nmrShowerMins.Location")));
            this.nmrShowerMins.Maximum = new System.Decimal(new int[] {
            59,
            0,
            0,
            0});
            this.nmrShowerMins.Size = ((System.Drawing.Size)(resources.GetObject("nmrShowerMins.Size")));
            this.nmrShowerMins.Visible = ((bool)(resources.GetObject("nmrShowerMins.Visible")));
            this.nmrShowerMins.ValueChanged += new System.EventHandler(this.nmrShowersecs_ValueChanged);
            // 
            // nmrShowersecs
            // 
            this.nmrShowersecs.Enabled = ((bool)(resources.GetObject("nmrShowersecs.Enabled")));
            this.nmrShowersecs.Location = ((System.Drawing.Point)(resources.GetObject("nmrShowersecs.Location")));
            this.nmrShowersecs.Maximum = new System.Decimal(new int[] {
            59,
            0,
            0,
            0});
            this.nmrShowersecs.Size = ((System.Drawing.Size)(resources.GetObject("nmrShowersecs.Size")));
            this.nmrShowersecs.Visible = ((bool)(resources.GetObject("nmrShowersecs.Visible")));
            this.nmrShowersecs.ValueChanged += new System.EventHandler(this.nmrShowersecs_ValueChanged);
            // 
            // nmrBathMins
            // 
            this.nmrBathMins.Enabled = ((bool)(resources.GetObject("nmrBathMins.Enabled")));
            this.nmrBathMins.Location = ((System.Drawing.Point)(resources.GetObject("nmrBathMins.Location")));
            this.nmrBathMins.Maximum = new System.Decimal(new int[] {
            59,
            0,
            0,
            0});
            this.nmrBathMins.Size = ((System.Drawing.Size)(resources.GetObject("nmrBathMins.Size")));
            this.nmrBathMins.Visible = ((bool)(resources.GetObject("nmrBathMins.Visible")));
            this.nmrBathMins.ValueChanged += new System.EventHandler(this.nmrBathSecs_ValueChanged);
            // 
            // nmrBathSecs
            // 
            this.nmrBathSecs.Enabled = ((bool)(resources.GetObject("nmrBathSecs.Enabled")));
            this.nmrBathSecs.Location = ((System.Drawing.Point)(resources.GetObject("nmrBathSecs.Location")));
            this.nmrBathSecs.Maximum = new System.Decimal(new int[] {
            59,
            0,
            0,
            0});
            this.nmrBathSecs.Size = ((System.Drawing.Size)(resources.GetObject("nmrBathSecs.Size")));
            this.nmrBathSecs.Visible = ((bool)(resources.GetObject("nmrBathSecs.Visible")));
            this.nmrBathSecs.ValueChanged += new System.EventHandler(this.nmrBathSecs_ValueChanged);
            // 
            // lblInterface
            // 
            this.lblInterface.Enabled = ((bool)(resources.GetObject("lblInterface.Enabled")));
            this.lblInterface.Font = ((System.Drawing.Font)(resources.GetObject("lblInterface.Font")));
            this.lblInterface.Location = ((System.Drawing.Point)(resources.GetObject("lblInterface.Location")));
            this.lblInterface.Size = ((System.Drawing.Size)(resources.GetObject("lblInterface.Size")));
            this.lblInterface.Text = resources.GetString("lblInterface.Text");
            this.lblInterface.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblInterface.TextAlign")));
            this.lblInterface.Visible = ((bool)(resources.GetObject("lblInterface.Visible")));
            // 
            // ValvivelInterface
            // 
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.Controls.Add(this.lblInterface);
            this.Controls.Add(this.nmrBathSecs);
            this.Controls.Add(this.nmrBathMins);
            this.Controls.Add(this.nmrShowersecs);
            this.Controls.Add(this.nmrShowerMins);
            this.Controls.Add(this.lblMinutes);
            this.Controls.Add(this.lblSeconds);
            this.Controls.Add(this.lblBathTime);
            this.Controls.Add(this.txtSending);
            this.Controls.Add(this.lblOnTime);
            this.Controls.Add(this.btnWrite);
            this.Controls.Add(this.btnRead);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Text = resources.GetString("$this.Text");
            this.Visible = ((bool)(resources.GetObject("$this.Visible")));
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ValvivelInterface_Closing);
        }

        private void btnRead_Click(System.Object sender, System.EventArgs e) {
            ResourceManager resman = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
            this.txtSending.Text = resman.GetString("strReading");

            // The array is replaced by whatever fetchData returns; only its first four bytes are
            // decoded, in the constructor's layout.
            byte[] retData = new byte[0x28];
            Form1 form1 = new Form1();
            retData = form1.fetchData(0x00, 0x17);

            Int32 flowTime = retData[0] << 0x08;
            flowTime += retData[1];

            nmrShowerMins.Value = Convert.ToDecimal(flowTime / 60);
            nmrShowersecs.Value = Convert.ToDecimal(flowTime % 60);

            flowTime = retData[2] << 0x08;
            flowTime += retData[3];

            nmrBathMins.Value = Convert.ToDecimal(flowTime / 60);
            nmrBathSecs.Value = Convert.ToDecimal(flowTime % 60);

            this.txtSending.Text = "OK";
            // Cleared after the spinners are set, because their change events set it again.
            this.dirtyData = false;
        }

        private void btnWrite_Click(System.Object sender, System.EventArgs e) {
            ResourceManager resman = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
            Utility util = new Utility();
            this.txtSending.Text = resman.GetString("strWriting");

            byte[] bArray = new byte[0x28];

            // Bytes 0–2 are a fixed header and bytes 3–6 carry the two times; the rest of the 0x28
            // bytes stay zero.
            bArray[0x00] = 0x00;
            bArray[0x01] = 0x97;
            bArray[0x02] = 0x07;

            // Example: 5 minutes 0 seconds gives 300, stored high byte first as 0x01 at index 3
            // and 0x2C at index 4.
            Int16 flowTime = Convert.ToInt16((this.nmrShowerMins.Value * 60) + this.nmrShowersecs.Value);

            bArray[0x04] = (Byte)flowTime;
            bArray[0x03] = (Byte)(flowTime >> 8);

            flowTime = Convert.ToInt16((this.nmrBathMins.Value * 60) + this.nmrBathSecs.Value);

            bArray[0x06] = (Byte)flowTime;
            bArray[0x05] = (Byte)(flowTime >> 8);

            // 
            // After the data is written on the interface
            // we want to update and store the flow times.
            // Note that we "shift" the buffer by 3 bytes.            
            // 
            Array.Copy(bArray, 0x03, interfaceData, 0x00, 0x04);

            Form1 Form1 = new Form1();
            Form1.sendData(bArray);

            this.txtSending.Text = "OK";
            this.dirtyData = false;
            // Stores the updated buffer as the shared flow times, so a form later opened through
            // the outlets constructor starts from the values just written.
            Form1.flowTimes = interfaceData;
        }

        private void nmrBathSecs_ValueChanged(System.Object sender, System.EventArgs e) {
            this.dirtyData = true;

            // Both bath spinners use this handler: dropping minutes to 0 with seconds at 3 raises
            // seconds to 5, and the re-raised event then finds 5 and stops.
            if (this.nmrBathMins.Value == 0 && this.nmrBathSecs.Value < 5) {
                this.nmrBathSecs.Value = 5;
            }
        }

        private void nmrShowersecs_ValueChanged(System.Object sender, System.EventArgs e) {
            this.dirtyData = true;

            if (this.nmrShowerMins.Value == 0 && this.nmrShowersecs.Value < 5) {
                this.nmrShowersecs.Value = 5;
            }
        }

        private void ValvivelInterface_Closing(System.Object sender, System.ComponentModel.CancelEventArgs e) {
            ResourceManager resman = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);

            if (this.dirtyData) {
                DialogResult res = MessageBox.Show(resman.GetString("strDirtyData"), resman.GetString("strWarning"),
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                // Yes writes and keeps the form open, Cancel only keeps it open, and No lets it
                // close without writing.
                if (res == DialogResult.Yes) {
                    e.Cancel = true;
                    this.btnWrite_Click(sender, e);
                }
                else if (res == DialogResult.Cancel) {
                    e.Cancel = true;
                }
            }
        }
    }
}
