/*
 * Shows a valve's fixed identity data: serial number, manufacture date and time, firmware type,
 * firmware version and interface version. The constructor localizes the labels, titles the form
 * with Form1.strLocation, and keeps a reference to Form1.permanentData. The Load handler then
 * decodes that array into the text boxes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace IRDABeamer
{
	public partial class ValveData : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtSerialNo;
		private System.Windows.Forms.TextBox txtDateTime;
		private System.Windows.Forms.Label lblSerialNo;
		private System.Windows.Forms.TextBox txtFirmwareType;
		private System.Windows.Forms.TextBox txtVersion;
		private System.Windows.Forms.Label lblFirmwareType;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblManufacture;
		private System.Windows.Forms.Label lblValveData;
		#region private fields
		private byte[] valveData;
		private System.Windows.Forms.TextBox txtInterfaceVersion;
		private System.Windows.Forms.Label lblInterface;
		private System.DateTime date;
		#endregion


		public ValveData()
		{
			InitializeComponent();
			System.Resources.ResourceManager rm = new System.Resources.ResourceManager("IrDABeamer.WinFormStrings",
				typeof(Form1).Assembly);
			this.lblFirmwareType.Text = rm.GetString("strFirmType");
			this.lblManufacture.Text = rm.GetString("strManDate");
			this.lblSerialNo.Text = rm.GetString("strSerial");
			this.lblValveData.Text = rm.GetString("strValveInfo");
			this.lblVersion.Text = rm.GetString("strFirmVer");
			this.lblInterface.Text = rm.GetString("strInterfaceVersion");
			this.Text = Form1.strLocation; // set title to LocationID
			// Only the array reference is taken here, and decoding waits until the Load handler
			// runs.
			valveData = Form1.permanentData;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		


		private void InitializeComponent()
		{
			this.txtSerialNo = new System.Windows.Forms.TextBox();
			this.txtDateTime = new System.Windows.Forms.TextBox();
			this.lblSerialNo = new System.Windows.Forms.Label();
			this.lblManufacture = new System.Windows.Forms.Label();
			this.txtFirmwareType = new System.Windows.Forms.TextBox();
			this.txtVersion = new System.Windows.Forms.TextBox();
			this.lblFirmwareType = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblValveData = new System.Windows.Forms.Label();
			this.txtInterfaceVersion = new System.Windows.Forms.TextBox();
			this.lblInterface = new System.Windows.Forms.Label();
			// 
			// txtSerialNo
			// 
			this.txtSerialNo.Location = new System.Drawing.Point(144, 56);
			this.txtSerialNo.Size = new System.Drawing.Size(80, 20);
			this.txtSerialNo.Text = "";
			// 
			// txtDateTime
			// 
			this.txtDateTime.Location = new System.Drawing.Point(144, 88);
			this.txtDateTime.Multiline = true;
			this.txtDateTime.Size = new System.Drawing.Size(80, 40);
			this.txtDateTime.Text = "";
			// 
			// lblSerialNo
			// 
			this.lblSerialNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblSerialNo.Location = new System.Drawing.Point(16, 56);
			this.lblSerialNo.Size = new System.Drawing.Size(120, 16);
			this.lblSerialNo.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblManufacture
			// 
			this.lblManufacture.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblManufacture.Location = new System.Drawing.Point(8, 88);
			this.lblManufacture.Size = new System.Drawing.Size(128, 32);
			this.lblManufacture.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtFirmwareType
			// 
			this.txtFirmwareType.Location = new System.Drawing.Point(160, 144);
			this.txtFirmwareType.Size = new System.Drawing.Size(64, 20);
			this.txtFirmwareType.Text = "";
			// 
			// txtVersion
			// 
			this.txtVersion.Location = new System.Drawing.Point(160, 184);
			this.txtVersion.Size = new System.Drawing.Size(64, 20);
			this.txtVersion.Text = "";
			// 
			// lblFirmwareType
			// 
			this.lblFirmwareType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblFirmwareType.Location = new System.Drawing.Point(8, 144);
			this.lblFirmwareType.Size = new System.Drawing.Size(144, 32);
			this.lblFirmwareType.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblVersion
			// 
			this.lblVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblVersion.Location = new System.Drawing.Point(8, 184);
			this.lblVersion.Size = new System.Drawing.Size(144, 24);
			this.lblVersion.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblValveData
			// 
			this.lblValveData.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold);
			this.lblValveData.Location = new System.Drawing.Point(8, 8);
			this.lblValveData.Size = new System.Drawing.Size(224, 40);
			this.lblValveData.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// txtInterfaceVersion
			// 
			this.txtInterfaceVersion.Location = new System.Drawing.Point(184, 232);
			this.txtInterfaceVersion.Size = new System.Drawing.Size(40, 20);
			this.txtInterfaceVersion.Text = "";
			// 
			// lblInterface
			// 
			this.lblInterface.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblInterface.Location = new System.Drawing.Point(16, 232);
			this.lblInterface.Size = new System.Drawing.Size(160, 20);
			this.lblInterface.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ValveData
			// 
			this.ClientSize = new System.Drawing.Size(234, 288);
			this.Controls.Add(this.lblInterface);
			this.Controls.Add(this.txtInterfaceVersion);
			this.Controls.Add(this.lblValveData);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblFirmwareType);
			this.Controls.Add(this.txtVersion);
			this.Controls.Add(this.txtFirmwareType);
			this.Controls.Add(this.lblManufacture);
			this.Controls.Add(this.lblSerialNo);
			this.Controls.Add(this.txtDateTime);
			this.Controls.Add(this.txtSerialNo);
			this.Text = "ValveData";
			this.Load += new System.EventHandler(this.ValveData_Load);
		}

		/// <summary>
		/// permanentData holds the serial number in [0..3], the manufacture date as
		/// Utility.compactTime packs it in [4..7], then the firmware type, the firmware version and
		/// the interface version, two bytes each, high byte first.
		/// </summary>
		private void ValveData_Load(object sender, System.EventArgs e)
		{
			Utility utility = new Utility();
			txtSerialNo.Text = utility.extractInt(valveData, 0).ToString();
			try
			{
				// If expandTime throws on bytes [4..7], the empty catch leaves the date box blank
				// while the other fields still fill in.
				date = Utility.expandTime(valveData, 4);
				txtDateTime.Text = date.ToShortDateString() + "\r\n" + date.ToShortTimeString();
			}
			catch
			{
			}
			// Each pair is read high byte first; for example, 0x01, 0x02 gives 256 + 2 = 258.
			txtFirmwareType.Text = ((valveData[8] << 8) + valveData[9]).ToString();
			txtVersion.Text = ((valveData[10] << 8) + valveData[11]).ToString();
			txtInterfaceVersion.Text = ((valveData[12] << 8) + valveData[13]).ToString();
		}
	}
}
