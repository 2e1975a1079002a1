/*
 * Engineer menu that opens the calibration, valve information, service, commissioning,
 * disinfection configuration and usage dialogs. The constructor sets the localized captions, keeps
 * the user ID and derives the valve error code from Form1.valvePrimaryData, which the service
 * dialog receives. Whether the usage and disinfection buttons appear depends on the interface and
 * valve versions held in Form1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Resources;

namespace IRDABeamer
{
	/// <summary>
	/// Summary description for frmEngineer.
	/// </summary>
	public class frmEngineer : System.Windows.Forms.Form
	{
		/// <summary>
		/// Valve version from which the disinfection configuration button appears; valve types 7
		/// and 8 show it at any version.
		/// </summary>
		private const int VALVE_VERSION = 3;
		/// <summary>
		/// Form1.UsagePresent must equal this value exactly for the usage button to appear.
		/// </summary>
		private const int INTERFACE_VERSION = 43605;
		private System.Windows.Forms.CheckBox chkWrite;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnCalibrate;
		private System.Windows.Forms.Button btnService;
		private System.Windows.Forms.Button btnCommission;
		private System.Windows.Forms.Label lblEngineer;

		private byte[] valveVolatileData = new byte[10];
		private byte[] showerData = new byte[12];
		private byte[] bathData = new byte[13];
		private byte[] interfaceData = new byte[5];
		private byte[] serviceData = new byte[6];
		private byte[] commissionDate = new byte[4];
		private byte[] location = new byte[17];
		private byte valveErrorCode;
		private System.Windows.Forms.Button btnValveInfo;
		private System.Windows.Forms.Button btnDisinfectConfig;
		private System.Windows.Forms.Button btnUsage;
		private int userID;

		public frmEngineer()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

		public frmEngineer(int user)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ResourceManager resources = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			this.lblEngineer.Text = resources.GetString("strEngineer");
			this.btnCalibrate.Text = resources.GetString("strValveCal");
			this.btnCommission.Text = resources.GetString("strCommissData");
			this.btnService.Text = resources.GetString("strServiceData");
			this.btnValveInfo.Text = resources.GetString("strValveInfo");
			this.btnDisinfectConfig.Text = resources.GetString("strDisinfectConfig");
			this.btnUsage.Text= resources.GetString("strValveUsage");

			this.userID = user;

			// If bit 7 (value 128) of the first primary byte is clear, the code is forced to 1;
			// otherwise the second byte is the code. A first byte of 130 with a second byte of 5
			// gives 5, while a first byte of 3 gives 1.
			if((Form1.valvePrimaryData[0] & 128) !=128)
			{
				this.valveErrorCode = 1;
			}
			else
				this.valveErrorCode = Form1.valvePrimaryData[1];

			// These checks only ever show the buttons; otherwise their Visible state is whatever
			// the resources set.
			if(Form1.UsagePresent == INTERFACE_VERSION)
			{
				btnUsage.Visible = true;
			}

			if(Form1.valveVersion >= VALVE_VERSION || ((Form1.valveType >= 7) && (Form1.valveType <= 8))) 
			{
				btnDisinfectConfig.Visible = true;
			}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmEngineer));
			this.chkWrite = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnCalibrate = new System.Windows.Forms.Button();
			this.btnService = new System.Windows.Forms.Button();
			this.btnCommission = new System.Windows.Forms.Button();
			this.lblEngineer = new System.Windows.Forms.Label();
			this.btnValveInfo = new System.Windows.Forms.Button();
			this.btnDisinfectConfig = new System.Windows.Forms.Button();
			this.btnUsage = new System.Windows.Forms.Button();
			this.chkWrite.Enabled = ((bool)(resources.GetObject("chkWrite.Enabled")));
			this.chkWrite.Font = ((System.Drawing.Font)(resources.GetObject("chkWrite.Font")));
			this.chkWrite.Location = ((System.Drawing.Point)(resources.GetObject("chkWrite.Location")));
			this.chkWrite.Size = ((System.Drawing.Size)(resources.GetObject("chkWrite.Size")));
			this.chkWrite.Text = resources.GetString("chkWrite.Text");
			this.chkWrite.Visible = ((bool)(resources.GetObject("chkWrite.Visible")));
			this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
			this.label1.Font = ((System.Drawing.Font)(resources.GetObject("label1.Font")));
			this.label1.Location = ((System.Drawing.Point)(resources.GetObject("label1.Location")));
			this.label1.Size = ((System.Drawing.Size)(resources.GetObject("label1.Size")));
			this.label1.Text = resources.GetString("label1.Text");
			this.label1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.TextAlign")));
			this.label1.Visible = ((bool)(resources.GetObject("label1.Visible")));
			this.btnCalibrate.Enabled = ((bool)(resources.GetObject("btnCalibrate.Enabled")));
			this.btnCalibrate.Font = ((System.Drawing.Font)(resources.GetObject("btnCalibrate.Font")));
			this.btnCalibrate.Location = ((System.Drawing.Point)(resources.GetObject("btnCalibrate.Location")));
			this.btnCalibrate.Size = ((System.Drawing.Size)(resources.GetObject("btnCalibrate.Size")));
			this.btnCalibrate.Text = resources.GetString("btnCalibrate.Text");
			this.btnCalibrate.Visible = ((bool)(resources.GetObject("btnCalibrate.Visible")));
			this.btnCalibrate.Click += new System.EventHandler(this.btnCalibrate_Click);
			this.btnService.Enabled = ((bool)(resources.GetObject("btnService.Enabled")));
			this.btnService.Font = ((System.Drawing.Font)(resources.GetObject("btnService.Font")));
			this.btnService.Location = ((System.Drawing.Point)(resources.GetObject("btnService.Location")));
			this.btnService.Size = ((System.Drawing.Size)(resources.GetObject("btnService.Size")));
			this.btnService.Text = resources.GetString("btnService.Text");
			this.btnService.Visible = ((bool)(resources.GetObject("btnService.Visible")));
			this.btnService.Click += new System.EventHandler(this.btnService_Click);
			this.btnCommission.Enabled = ((bool)(resources.GetObject("btnCommission.Enabled")));
			this.btnCommission.Font = ((System.Drawing.Font)(resources.GetObject("btnCommission.Font")));
			this.btnCommission.Location = ((System.Drawing.Point)(resources.GetObject("btnCommission.Location")));
			this.btnCommission.Size = ((System.Drawing.Size)(resources.GetObject("btnCommission.Size")));
			this.btnCommission.Text = resources.GetString("btnCommission.Text");
			this.btnCommission.Visible = ((bool)(resources.GetObject("btnCommission.Visible")));
			this.btnCommission.Click += new System.EventHandler(this.btnCommission_Click);
			this.lblEngineer.Enabled = ((bool)(resources.GetObject("lblEngineer.Enabled")));
			this.lblEngineer.Font = ((System.Drawing.Font)(resources.GetObject("lblEngineer.Font")));
			this.lblEngineer.Location = ((System.Drawing.Point)(resources.GetObject("lblEngineer.Location")));
			this.lblEngineer.Size = ((System.Drawing.Size)(resources.GetObject("lblEngineer.Size")));
			this.lblEngineer.Text = resources.GetString("lblEngineer.Text");
			this.lblEngineer.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblEngineer.TextAlign")));
			this.lblEngineer.Visible = ((bool)(resources.GetObject("lblEngineer.Visible")));
			this.btnValveInfo.Enabled = ((bool)(resources.GetObject("btnValveInfo.Enabled")));
			this.btnValveInfo.Font = ((System.Drawing.Font)(resources.GetObject("btnValveInfo.Font")));
			this.btnValveInfo.Location = ((System.Drawing.Point)(resources.GetObject("btnValveInfo.Location")));
			this.btnValveInfo.Size = ((System.Drawing.Size)(resources.GetObject("btnValveInfo.Size")));
			this.btnValveInfo.Text = resources.GetString("btnValveInfo.Text");
			this.btnValveInfo.Visible = ((bool)(resources.GetObject("btnValveInfo.Visible")));
			this.btnValveInfo.Click += new System.EventHandler(this.btnValveInfo_Click);
			this.btnDisinfectConfig.Enabled = ((bool)(resources.GetObject("btnDisinfectConfig.Enabled")));
			this.btnDisinfectConfig.Font = ((System.Drawing.Font)(resources.GetObject("btnDisinfectConfig.Font")));
			this.btnDisinfectConfig.Location = ((System.Drawing.Point)(resources.GetObject("btnDisinfectConfig.Location")));
			this.btnDisinfectConfig.Size = ((System.Drawing.Size)(resources.GetObject("btnDisinfectConfig.Size")));
			this.btnDisinfectConfig.Text = resources.GetString("btnDisinfectConfig.Text");
			this.btnDisinfectConfig.Visible = ((bool)(resources.GetObject("btnDisinfectConfig.Visible")));
			this.btnDisinfectConfig.Click += new System.EventHandler(this.btnDisinfectConfig_Click);
			this.btnUsage.Enabled = ((bool)(resources.GetObject("btnUsage.Enabled")));
			this.btnUsage.Font = ((System.Drawing.Font)(resources.GetObject("btnUsage.Font")));
			this.btnUsage.Location = ((System.Drawing.Point)(resources.GetObject("btnUsage.Location")));
			this.btnUsage.Size = ((System.Drawing.Size)(resources.GetObject("btnUsage.Size")));
			this.btnUsage.Text = resources.GetString("btnUsage.Text");
			this.btnUsage.Visible = ((bool)(resources.GetObject("btnUsage.Visible")));
			this.btnUsage.Click += new System.EventHandler(this.btnUsage_Click);
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.btnUsage);
			this.Controls.Add(this.btnDisinfectConfig);
			this.Controls.Add(this.lblEngineer);
			this.Controls.Add(this.btnCommission);
			this.Controls.Add(this.btnValveInfo);
			this.Controls.Add(this.btnService);
			this.Controls.Add(this.btnCalibrate);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.chkWrite);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Text = resources.GetString("$this.Text");
			this.Visible = ((bool)(resources.GetObject("$this.Visible")));
		}
		#endregion


		/// <summary>
		/// Each handler opens its dialog with ShowDialog, so this form waits until that dialog
		/// closes.
		/// </summary>
		private void btnCalibrate_Click(object sender, System.EventArgs e)
		{
			Algorithm showerGraph = new Algorithm();
			showerGraph.ShowDialog();
			
		}

		private void btnValveInfo_Click(object sender, System.EventArgs e)
		{	
			ValveData panel = new ValveData();
			panel.ShowDialog();
		}

		private void btnService_Click(object sender, System.EventArgs e)
		{
			// The service dialog gets the user ID passed to the constructor and the error code
			// derived there.
			frmServiceData panel = new frmServiceData(this.userID, this.valveErrorCode);
			panel.ShowDialog();
		}

		private void btnCommission_Click(object sender, System.EventArgs e)
		{
			frmCommission panel = new frmCommission();
			panel.ShowDialog();
		}

		private void btnDisinfectConfig_Click(object sender, System.EventArgs e)
		{
			DisinfectionConfig panel = new DisinfectionConfig();
			panel.ShowDialog();
		}

		private void btnUsage_Click(object sender, System.EventArgs e)
		{
			ValveUsage panel = new ValveUsage();
			panel.ShowDialog();
		}
	}
}
