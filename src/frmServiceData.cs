/*
 * A form that shows the service date and technician ID held in Form1's static fields, plus an
 * error code passed to its constructor, and lets the user write a new service record. The
 * constructor copies Form1's date reference and ID bytes, loads label text from the resource set,
 * fills the service label through displayData and then picks an error reason. The button builds a
 * 40-byte buffer with a header, a compact timestamp and the user ID, and sends it through sendData
 * on a new Form1. Only a successful send updates Form1's static date and ID and redraws the
 * service label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Resources;
using System.Net.Sockets;

namespace IRDABeamer
{
	/// <summary>
	/// Shows the valve's service data and error state, and writes a new service date.
	/// </summary>
	public partial class frmServiceData : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblLastService;
		private System.Windows.Forms.Button btnServiceDate;
		private System.Windows.Forms.TextBox txtSending;
		private System.Windows.Forms.Label lblServicedOn;
		private System.Windows.Forms.Label lblError;
		private System.Windows.Forms.TextBox txtError;
		private System.Windows.Forms.Label lblErrorReason;
		private System.Windows.Forms.Label lblServiceData;
		private System.Windows.Forms.Label lblOK;
		/// <summary>
		/// 1 means no error; any other value is shown as a number, with a reason for the listed
		/// codes.
		/// </summary>
		private byte valveErrorCode;
		private DateTime date;
		private int userID;
		/// <summary>
		/// Starts as the same array Form1.serviceDate refers to, because the assignment copies the
		/// reference and not the bytes.
		/// </summary>
		private byte[] seviceDate;
		private byte[] oldUserID = new byte[2];
		/// <summary>
		/// Holds the high and low byte of userID as they were sent.
		/// </summary>
		private byte[] newUserID = new byte[2];
		
		
	
		public frmServiceData()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// user is the ID written with a new service date, and error is the code to display.
		/// </summary>
		public frmServiceData(int user, byte error)
		{
			InitializeComponent();
			
			ResourceManager rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			lblServiceData.Text = rm.GetString("strServiceData");
			lblLastService.Text = rm.GetString("strLastServ");
			btnServiceDate.Text = rm.GetString("strServButton");
			this.Text = Form1.strLocation;
			userID = user;
			seviceDate = Form1.serviceDate;
			oldUserID[0] = Form1.serviceID[0];
			oldUserID[1] = Form1.serviceID[1];
			valveErrorCode = error;
			// displayData decodes seviceDate, so it has to run after seviceDate is assigned.
			displayData();
			
			// Code 1 hides the error box and shows the OK text instead.
			if(valveErrorCode == 1)
			{
				lblOK.Text = rm.GetString("strOK");
				txtError.Visible = false;
			}
			else
			{
				lblOK.Text = "";
				txtError.Visible = true;
				
				lblError.Text = rm.GetString("strValveError");
				txtError.Text = valveErrorCode.ToString();
				
				// Codes 0, 3, 7, 50, 60 and 70 have their own strings, and most other listed codes
				// share strErrorPcb. An unlisted code, such as 9, shows its number but leaves the
				// reason label empty.
				switch(valveErrorCode)
				{
					case 0:
						lblErrorReason.Text = rm.GetString("strError0");
						break;
					case 2:
						lblErrorReason.Text = rm.GetString("strErrorPcb");
						break;
					case 3:
						lblErrorReason.Text = rm.GetString("strErrorT1");
						break;
					case 4:
						lblErrorReason.Text = rm.GetString("strErrorPcb");
						break;
					case 5:
						lblErrorReason.Text = rm.GetString("strErrorPcb");
						break;
					case 6:
						lblErrorReason.Text = rm.GetString("strErrorPcb");
						break;
					case 7:
						lblErrorReason.Text = rm.GetString("strErrorT2");
						break;
					case 8:
						lblErrorReason.Text = rm.GetString("strErrorPcb");
						break;
					case 16:
						lblErrorReason.Text = rm.GetString("strErrorPcb");
						break;
					case 32:
						lblErrorReason.Text = rm.GetString("strErrorPcb");
						break;
					case 35:
						lblErrorReason.Text = rm.GetString("strErrorPcb");
						break;
					case 36:
						lblErrorReason.Text = rm.GetString("strErrorPcb");
						break;
					case 37:
						lblErrorReason.Text = rm.GetString("strErrorPcb");
						break;
					case 40:
						lblErrorReason.Text = rm.GetString("strErrorPcb");
						break;
					case 45:
						lblErrorReason.Text = rm.GetString("strErrorPcb");
						break;
					case 50:
						lblErrorReason.Text = rm.GetString("strError50");
						break;
					case 60:
						lblErrorReason.Text = rm.GetString("strError60");
						break;
					case 70:
						lblErrorReason.Text = rm.GetString("strError70");
						break;
					case 80:
						lblErrorReason.Text = rm.GetString("strErrorPcb");
						break;
						
				}
				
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
		private void InitializeComponent()
		{
			this.lblLastService = new System.Windows.Forms.Label();
			this.lblServicedOn = new System.Windows.Forms.Label();
			this.btnServiceDate = new System.Windows.Forms.Button();
			this.txtSending = new System.Windows.Forms.TextBox();
			this.lblError = new System.Windows.Forms.Label();
			this.txtError = new System.Windows.Forms.TextBox();
			this.lblErrorReason = new System.Windows.Forms.Label();
			this.lblServiceData = new System.Windows.Forms.Label();
			this.lblOK = new System.Windows.Forms.Label();
			// 
			// lblLastService
			// 
			this.lblLastService.Location = new System.Drawing.Point(24, 72);
			this.lblLastService.Size = new System.Drawing.Size(176, 40);
			// 
			// lblServicedOn
			// 
			this.lblServicedOn.Location = new System.Drawing.Point(24, 112);
			this.lblServicedOn.Size = new System.Drawing.Size(176, 32);
			// 
			// btnServiceDate
			// 
			this.btnServiceDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnServiceDate.Location = new System.Drawing.Point(29, 264);
			this.btnServiceDate.Size = new System.Drawing.Size(176, 24);
			this.btnServiceDate.Click += new System.EventHandler(this.btnServiceDate_Click);
			// 
			// txtSending
			// 
			this.txtSending.Location = new System.Drawing.Point(77, 232);
			this.txtSending.Size = new System.Drawing.Size(80, 20);
			this.txtSending.Text = "";
			// 
			// lblError
			// 
			this.lblError.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
			this.lblError.Location = new System.Drawing.Point(8, 144);
			this.lblError.Size = new System.Drawing.Size(176, 24);
			this.lblError.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtError
			// 
			this.txtError.Location = new System.Drawing.Point(192, 144);
			this.txtError.Size = new System.Drawing.Size(32, 20);
			this.txtError.Text = "";
			// 
			// lblErrorReason
			// 
			this.lblErrorReason.Location = new System.Drawing.Point(8, 168);
			this.lblErrorReason.Size = new System.Drawing.Size(176, 40);
			// 
			// lblServiceData
			// 
			this.lblServiceData.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold);
			this.lblServiceData.Size = new System.Drawing.Size(232, 32);
			this.lblServiceData.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblOK
			// 
			this.lblOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.lblOK.Location = new System.Drawing.Point(56, 40);
			this.lblOK.Size = new System.Drawing.Size(112, 20);
			this.lblOK.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// frmServiceData
			// 
			this.ClientSize = new System.Drawing.Size(234, 311);
			this.Controls.Add(this.lblOK);
			this.Controls.Add(this.lblServiceData);
			this.Controls.Add(this.lblErrorReason);
			this.Controls.Add(this.txtError);
			this.Controls.Add(this.lblError);
			this.Controls.Add(this.txtSending);
			this.Controls.Add(this.btnServiceDate);
			this.Controls.Add(this.lblServicedOn);
			this.Controls.Add(this.lblLastService);
			this.Text = "Service Data";

		}
		#endregion

		/// <summary>
		/// Shows when the valve was last serviced and by which technician ID. A valve never
		/// serviced holds no date, and the label stays empty.
		/// </summary>
		private void displayData()
		{
			ResourceManager rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			// Any exception in this block, such as one from decoding the stored date, leaves the
			// label empty and does not stop the form.
			try
			{
				date = Utility.expandTime(seviceDate, 0);
				// The ID is read big-endian: serviceID {0x01, 0x2C} gives (1 << 8) + 44 = 300.
				lblServicedOn.Text = date.ToShortDateString() + rm.GetString("strAt") + date.ToShortTimeString() +
					"\r\nID " + ((Form1.serviceID[0] << 8) + Form1.serviceID[1]);
			}
			catch
			{
				lblServicedOn.Text = "";
			}
		}

		private void btnServiceDate_Click(object sender, System.EventArgs e)
		{
			ResourceManager rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			// Layout is bytes 0–2 for the header, 3–6 for the timestamp and 7–8 for the user ID,
			// high byte first. Every other byte stays zero.
			byte [] AETC_DATA = new byte[40]; 
			byte[] timeStamp  = new byte[4];
			string currentDate= DateTime.Now.ToShortDateString();
			DialogResult drl = MessageBox.Show(rm.GetString("strServMess") + currentDate, "",
      
				MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			if( drl == DialogResult.OK) 
			{
				AETC_DATA[0]=0x06;
				AETC_DATA[1]=0xCC;
				AETC_DATA[2]=0x06;
				timeStamp = Utility.compactTime();
				// Throws if compactTime returns fewer than 4 bytes.
				Array.Copy(timeStamp,0,AETC_DATA,3,4);

				// For example, userID 300 (0x012C) gives byte 7 = 0x01 and byte 8 = 0x2C. Any bits
				// above the low 16 are dropped.
				AETC_DATA[8] = (byte)(userID & 0x00FF);
				AETC_DATA[7] = (byte)((userID & 0xFF00)>>8);
				
				// seviceDate may be the array Form1.serviceDate holds, so the copy goes into a new
				// one, which Form1.serviceDate takes only when the send succeeds. It throws if that
				// array is null or shorter than 4 bytes.
				seviceDate = (byte[])seviceDate.Clone();
				// The stored date is the same timestamp that was sent, so the redrawn label
				// matches what was written.
				Array.Copy(AETC_DATA,3,seviceDate,0,4);
				Array.Copy(AETC_DATA,7,newUserID,0,2);
				// A new Form1 is created here only so that sendData can be called on it.
				Form1 f1 = new Form1();
				txtSending.Text=rm.GetString("strWriting");
				bool send = f1.sendData(AETC_DATA);
			
				if(send)
				{	
					txtSending.Text = "OK";
					// Updating these only after a successful send means a failed write leaves the
					// old date and ID in place.
					Form1.serviceDate = seviceDate;
					Form1.serviceID = newUserID;

					seviceDate = Form1.serviceDate;
					displayData();

				}
				else
				{
					txtSending.Text=rm.GetString("strFail");
				}
	
			}
		}

		
	}
}
