/*
 * Runs a valve disinfection sequence over the infrared link from a Windows Forms screen. Arm sends
 * a command and starts a one-second countdown from ARM_TIME. At TRIGGER_ENABLE_TIME the light
 * turns green and Trigger is enabled. Trigger sends a timestamped command carrying the user ID,
 * turns the light red and restarts the countdown at DISINFECT_TIME, after which the light and log
 * buttons are reset. The log buttons read or erase the device's records. Each send uses a new
 * Form1, and the serial number and enable flag come from Form1's static valve data.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.Resources;

namespace IRDABeamer
{
	public class Disinfection : System.Windows.Forms.Form
	{
		const		int		ARM_TIME				=	25;			// (Sec) Total arming time, including trigger time
		const		int		TRIGGER_ENABLE_TIME		=	22;			// Sec) Get signal for this period to enable I.R. send
		const		int		DISINFECT_TIME			=	9;			// (Sec) Complete disinfection time
		const		int		ONE_SECOND				=	1000;
		/// <summary>
		/// Seconds loaded into block on arming; only timer2_Tick counts it down.
		/// </summary>
		const		int		BLOCK_TIME				=	3;
		private System.Windows.Forms.Button btnArm;
		private System.Windows.Forms.Button btnTrigger;
		private System.Windows.Forms.TextBox txtSending;
		private System.Windows.Forms.TextBox txtLight;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Button btnLog;
		private System.Windows.Forms.Button btnClear;
		private System.Windows.Forms.Label lblDisinfection;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Timer timer2;
		private System.Windows.Forms.TextBox txtTimer;
		private int		userID;
		private int     serialNo;
		/// <summary>
		/// Countdown shared by the arm, trigger and tick handlers; it ends one below zero.
		/// </summary>
		private int		time;
		private int		block;
		private System.Windows.Forms.Label lblHint;
		private byte[]	valveData		= new byte[20];
		
		public	Disinfection()
		{
			InitializeComponent();
		}

		public Disinfection(int user)
		{
			InitializeComponent();

			ResourceManager	rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);

			userID = user;
			valveData = Form1.permanentData;
			// Big-endian join of the first four permanent bytes, e.g. 0x00,0x01,0x02,0x03 gives
			// 66051.
			serialNo = (valveData[0] << 24) +
					   (valveData[1] << 16) +
					   (valveData[2] << 8) +
					   valveData[3];
			timer1.Interval = ONE_SECOND;
			timer1.Tick += new EventHandler(timer1_Tick);
			timer2.Interval = ONE_SECOND;
			timer2.Tick += new EventHandler(timer2_Tick);

			lblDisinfection.Text = rm.GetString("strValveDisinfect");
			btnArm.Text = rm.GetString("strArm");
			btnTrigger.Text = rm.GetString("strTrigger");
			// Stays off until the arming countdown reaches TRIGGER_ENABLE_TIME.
			btnTrigger.Enabled = false;
			btnClear.Text = rm.GetString("strClearLog");
			btnLog.Text = rm.GetString("strReadLog");
			this.Text = Form1.strLocation;
		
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
			this.btnArm = new System.Windows.Forms.Button();
			this.btnTrigger = new System.Windows.Forms.Button();
			this.txtSending = new System.Windows.Forms.TextBox();
			this.txtLight = new System.Windows.Forms.TextBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.btnLog = new System.Windows.Forms.Button();
			this.btnClear = new System.Windows.Forms.Button();
			this.lblDisinfection = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer();
			this.txtTimer = new System.Windows.Forms.TextBox();
			this.timer2 = new System.Windows.Forms.Timer();
			this.lblHint = new System.Windows.Forms.Label();
			// 
			// btnArm
			// 
			this.btnArm.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnArm.Location = new System.Drawing.Point(24, 80);
			this.btnArm.Text = "Arm";
			this.btnArm.Click += new System.EventHandler(this.btnArm_Click);
			// 
			// btnTrigger
			// 
			this.btnTrigger.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnTrigger.Location = new System.Drawing.Point(132, 80);
			this.btnTrigger.Text = "Trigger";
			this.btnTrigger.Click += new System.EventHandler(this.btnTrigger_Click);
			// 
			// txtSending
			// 
			this.txtSending.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.txtSending.Location = new System.Drawing.Point(80, 208);
			this.txtSending.Multiline = true;
			this.txtSending.Size = new System.Drawing.Size(80, 20);
			this.txtSending.Text = "";
			this.txtSending.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// txtLight
			// 
			this.txtLight.BackColor = System.Drawing.SystemColors.Window;
			this.txtLight.Location = new System.Drawing.Point(88, 48);
			this.txtLight.Size = new System.Drawing.Size(48, 20);
			this.txtLight.Text = "";
			// 
			// btnLog
			// 
			this.btnLog.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnLog.Location = new System.Drawing.Point(8, 240);
			this.btnLog.Size = new System.Drawing.Size(96, 24);
			this.btnLog.Text = "Read Log";
			this.btnLog.Click += new System.EventHandler(this.btnLog_Click);
			// 
			// btnClear
			// 
			this.btnClear.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnClear.Location = new System.Drawing.Point(120, 240);
			this.btnClear.Size = new System.Drawing.Size(106, 24);
			this.btnClear.Text = "Clear Log";
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// lblDisinfection
			// 
			this.lblDisinfection.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold);
			this.lblDisinfection.Location = new System.Drawing.Point(8, 8);
			this.lblDisinfection.Size = new System.Drawing.Size(224, 32);
			this.lblDisinfection.Text = "Valve Disinfection";
			this.lblDisinfection.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// txtTimer
			// 
			this.txtTimer.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold);
			this.txtTimer.Location = new System.Drawing.Point(96, 160);
			this.txtTimer.Multiline = true;
			this.txtTimer.Size = new System.Drawing.Size(40, 40);
			this.txtTimer.Text = "30";
			this.txtTimer.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtTimer.Visible = false;
			// 
			// timer2
			// 
			this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
			// 
			// lblHint
			// 
			this.lblHint.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblHint.Location = new System.Drawing.Point(17, 104);
			this.lblHint.Size = new System.Drawing.Size(200, 56);
			this.lblHint.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.lblHint.Visible = false;
			// 
			// Disinfection
			// 
			this.ClientSize = new System.Drawing.Size(234, 288);
			this.Controls.Add(this.lblHint);
			this.Controls.Add(this.txtTimer);
			this.Controls.Add(this.lblDisinfection);
			this.Controls.Add(this.btnClear);
			this.Controls.Add(this.btnLog);
			this.Controls.Add(this.txtLight);
			this.Controls.Add(this.txtSending);
			this.Controls.Add(this.btnTrigger);
			this.Controls.Add(this.btnArm);
			this.Menu = this.mainMenu1;
			this.Text = "Disinfection";

		}
		#endregion

		private void btnArm_Click(object sender, System.EventArgs e)
		{
			ResourceManager	rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);

			// Arming proceeds only when bit 0x40 of the first volatile valve byte is set;
			// otherwise the not-enabled message is shown.
			if((Form1.volatileValveData[0] & 0x40) == 0x40)
			{
				txtSending.Text = rm.GetString("strArming");
				byte[] sendOut = new byte[40];
				sendOut[0] = (byte)0x00;
				sendOut[1] = (byte)0xf0;
				sendOut[2] = (byte)0x00;

				Form1 f1 = new Form1();
				if(f1.sendData(sendOut))
				{
					// The countdown starts only if the arm command was sent; on failure nothing
					// changes.
					time = ARM_TIME;
					block = BLOCK_TIME;
					timer1.Enabled = true;
				}
			}
			else
			{
				MessageBox.Show(rm.GetString("strDisinfectNotEnable"));
			}
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			ResourceManager	rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			// txtTimer starts as "30" and is cleared at the trigger-enable point, so during arming
			// it only tracks the first few ticks. After a trigger it holds the new count again and
			// follows every tick.
			if(txtTimer.Text != "") 
			 {
				txtTimer.Text = time.ToString();
			 }
			// Post-decrement: the reset runs on the tick that sees 0, leaving time at -1 and
			// stopping further ticks.
			if(time-- <= 0)
			{
				timer1.Enabled = false;
				txtLight.BackColor = System.Drawing.SystemColors.Window;
				txtTimer.Visible = false;
				lblHint.Text = rm.GetString("strDisHint");
				btnClear.Enabled = true;
				btnLog.Enabled = true;
			}
			// Checked after the decrement. With ARM_TIME 25 this fires on the third tick (25, 24,
			// 23 -> 22). The disinfection count starts at 9, so it cannot match again.
			if(time == TRIGGER_ENABLE_TIME)
			{
				txtLight.BackColor = Color.Green;
				txtSending.Text = "O.K.";
				txtTimer.Text = "";
				btnTrigger.Enabled = true;
			}
		}

		private void btnTrigger_Click(object sender, System.EventArgs e)
		{
			ResourceManager	rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);

			// Green is only set by the tick at TRIGGER_ENABLE_TIME, and a successful trigger turns
			// it red, so repeated clicks during disinfection are ignored.
			if(txtLight.BackColor == Color.Green)
			{
				byte[] sendOut	= new byte[40];
				byte[] t		= new byte[4];

				btnLog.Enabled = false;
				btnClear.Enabled = false;
				txtSending.Text = rm.GetString("strTriggering");
				sendOut[0] = (byte)0x08;
				sendOut[1] = (byte)0xf1;
				sendOut[2] = (byte)0;

				t = Utility.compactTime();

				// Four time bytes go into positions 3 to 6, ahead of the user ID.
				Array.Copy(t, 0, sendOut, 3, 4);

				// Only the low 16 bits of userID are sent, high byte first; user 300 gives 0x01,
				// 0x2C.
				sendOut[7] = (byte)(userID >> 8);
				sendOut[8] = (byte)(userID & 0xff);

				Form1	f1 = new Form1();
				if(f1.sendData(sendOut))
				{
					txtLight.BackColor = Color.Red;
					timer1.Enabled = true;
					txtTimer.Visible = true;
					// Repaints the form now so the red light and visible timer show before the
					// handler finishes.
					Update();
					// Restarts the shared countdown; if arming ticks are still running, the same
					// timer now counts disinfection.
					time = DISINFECT_TIME;
					txtTimer.Text = time.ToString();
					lblHint.Text = rm.GetString("strWarnText");
					lblHint.Visible = true;
					txtSending.Text = "OK";
				}
				else
				{
					txtLight.BackColor = System.Drawing.SystemColors.Window;
					txtSending.Text = rm.GetString("strFail");
					MessageBox.Show(rm.GetString("strDisinfectNotEnable"));
				}
			}


		}

		private void btnAbort_Click(object sender, System.EventArgs e)
		{
			txtSending.Text = "Aborting";
			
			byte[] sendOut	= new byte[40];
			sendOut[0] = (byte)0xf2;
			sendOut[1] = (byte)0;

			Form1	f1 = new Form1();
			if(f1.sendData(sendOut))
			{
				txtLight.BackColor = System.Drawing.SystemColors.Window;
			}
			txtSending.Text = "OK";
		}

		private void btnLog_Click(object sender, System.EventArgs e)
		{
			ResourceManager	rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);

			byte[] recvData = new Byte[120];
			txtSending.Text = rm.GetString("strReading");
			Form1	f1 = new Form1();
			recvData = f1.fetchData(7,0x49);
			
			// A zero first byte in the fetched data is taken as a failed read, and no log window
			// opens.
			if(recvData[0] == 0)
			{
				txtSending.Text = rm.GetString("strFail");
				return;
			}
			txtSending.Text = "OK";

			frmDisinfectLog dl = new frmDisinfectLog(recvData, serialNo);
			dl.ShowDialog();
		}

		private void btnClear_Click(object sender, System.EventArgs e)
		{
			ResourceManager	rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			txtSending.Text = rm.GetString("strClearing");
			byte[] sendOut	= new byte[40];
			sendOut[0] = (byte)0x00;
			sendOut[1] = (byte)0xcb;
			sendOut[2] = (byte)0;
			Form1 f1 = new Form1();
			if(f1.sendData(sendOut))
			{
				//cleared all records
				txtSending.Text = "OK";
			}
			else
			{
				txtSending.Text = rm.GetString("strFail");
			}
		}

		private void timer2_Tick(object sender, System.EventArgs e)
		{
			// Decrements block to zero, then the next tick stops timer2.
			if(block > 0)
			{
				block--;
			}
			else
			{
				timer2.Enabled = false;
			}
		}
	}
}
