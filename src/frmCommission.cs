/*
 * Commissions a unit by beaming it a 40-byte packet with the current time and a location name, and
 * shows the last stored commission date and location. The constructor takes Form1's commissionDate
 * and locality arrays and shows them when the first date byte is non-zero. A successful send
 * stores the new time, locality and location text back in Form1's static fields. Edits to the
 * location mark the form dirty, and closing a dirty form offers to send first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Resources;
using Microsoft.Win32;
using System.Reflection;
namespace IRDABeamer
{
	/// <summary>
	/// Summary description for frmCommission.
	/// </summary>
	public class frmCommission : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblCommissioned;
		private System.Windows.Forms.Label lblLocation;
		private System.Windows.Forms.Label lblBy;
		private System.Windows.Forms.Button btnCommissioned;
		private System.Windows.Forms.TextBox txtSending;
		private System.Windows.Forms.TextBox txtLocation;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Label lblCommission;
		private string strLocation;
		private byte[] locale;  
		/// <summary>
		/// Four packed date bytes in the layout that displayData decodes.
		/// </summary>
		private byte[] commissionData;
		/// <summary>
		/// Set by any change to txtLocation; cleared after the form is filled and after a
		/// successful send.
		/// </summary>
		private bool dirtyData=false;
		public frmCommission()
		{
			//
			// Required for WinForm Designer support
			//
			InitializeComponent();
			ResourceManager rm=new ResourceManager("IrDABeamer.WinFormStrings",Assembly.GetExecutingAssembly());
			btnCommissioned.Text=rm.GetString("strCommDate");
			lblCommission.Text=rm.GetString("strCommissData");
			lblLocation.Text=rm.GetString("strLocation");
			// Shares the arrays held by Form1; a commission works on a copy of locale, which
			// Form1.locality takes only once the valve has taken it.
			commissionData=Form1.commissionDate;
			locale=Form1.locality;
			// A zero first byte is taken to mean no commission has been stored, so the defaults
			// are left on screen.
			if(commissionData[0]>0x00)
				displayData();
			// displayData writes txtLocation.Text, which raises TextChanged, so the flag is
			// cleared again here.
			dirtyData=false;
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
			this.lblCommissioned = new System.Windows.Forms.Label();
			this.lblLocation = new System.Windows.Forms.Label();
			this.txtLocation = new System.Windows.Forms.TextBox();
			this.lblBy = new System.Windows.Forms.Label();
			this.btnCommissioned = new System.Windows.Forms.Button();
			this.txtSending = new System.Windows.Forms.TextBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.lblCommission = new System.Windows.Forms.Label();
			// 
			// lblCommissioned
			// 
			this.lblCommissioned.Location = new System.Drawing.Point(8, 56);
			this.lblCommissioned.Size = new System.Drawing.Size(224, 32);
			// 
			// lblLocation
			// 
			this.lblLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblLocation.Location = new System.Drawing.Point(8, 96);
			this.lblLocation.Size = new System.Drawing.Size(72, 20);
			this.lblLocation.Text = "Location";
			this.lblLocation.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtLocation
			// 
			this.txtLocation.Location = new System.Drawing.Point(88, 96);
			this.txtLocation.MaxLength = 16;
			this.txtLocation.Size = new System.Drawing.Size(136, 20);
			this.txtLocation.Text = "wwwwwwwwwwwwwww";
			this.txtLocation.TextChanged += new System.EventHandler(this.txtLocation_TextChanged);
			// 
			// lblBy
			// 
			this.lblBy.Location = new System.Drawing.Point(16, 200);
			// 
			// btnCommissioned
			// 
			this.btnCommissioned.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnCommissioned.Location = new System.Drawing.Point(40, 160);
			this.btnCommissioned.Size = new System.Drawing.Size(160, 24);
			this.btnCommissioned.Text = "Commissioned";
			this.btnCommissioned.Click += new System.EventHandler(this.btnCommissioned_Click);
			// 
			// txtSending
			// 
			this.txtSending.Location = new System.Drawing.Point(80, 128);
			this.txtSending.Size = new System.Drawing.Size(66, 20);
			this.txtSending.Text = "";
			// 
			// lblCommission
			// 
			this.lblCommission.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold);
			this.lblCommission.Size = new System.Drawing.Size(232, 48);
			this.lblCommission.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// frmCommission
			// 
			this.ClientSize = new System.Drawing.Size(234, 288);
			this.Controls.Add(this.lblCommission);
			this.Controls.Add(this.txtSending);
			this.Controls.Add(this.btnCommissioned);
			this.Controls.Add(this.lblBy);
			this.Controls.Add(this.txtLocation);
			this.Controls.Add(this.lblLocation);
			this.Controls.Add(this.lblCommissioned);
			this.Menu = this.mainMenu1;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmCommission_Closing);
		}
		#endregion

		private void btnCommissioned_Click(object sender, System.EventArgs e)
		{
			ResourceManager rm=new ResourceManager("IrDABeamer.WinFormStrings",Assembly.GetExecutingAssembly());
			// Bytes 0-2 are a fixed header, bytes 3-6 the four time bytes, and from byte 7 one
			// byte per location character; at most 16 characters reach byte 22.
			byte[] cData=new byte[40];
			cData[0]=0x05;
			cData[1]=0xc3;
			cData[2]=0x14;
			string s=DateTime.Now.ToShortDateString();
			DialogResult result=MessageBox.Show(rm.GetString("strCommMess")+s,"",MessageBoxButtons.OKCancel,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1);
			if(result==DialogResult.OK)
			{
				byte[] time=Utility.compactTime();
				Array.Copy(time,0,cData,3,4);
				locale=(byte[])locale.Clone();
				// Zeroing the 16 bytes first means a shorter name leaves no bytes behind from an
				// older one, and displayData stops at the first zero.
				Array.Clear(locale,0,16);
				strLocation=txtLocation.Text;
				for(int i=0;i<strLocation.Length;i++)
				{
					cData[7+i]=(byte) strLocation[i];
					// The byte cast keeps only the low 8 bits of each character.
					locale[i]=(byte)strLocation[i];
				}
				btnCommissioned.Text=rm.GetString("strCommDate");
				txtSending.Text=rm.GetString("strWriting");
				Form1 f1=new Form1();
				bool good=f1.sendData(cData);
				// Form1's shared fields change only when the send succeeds; on failure they keep
				// their old values.
				if(good)
				{
					txtSending.Text="O.K.";
					Form1.locality=locale;
					Form1.strLocation=strLocation;
					// The time just sent.
					Form1.commissionDate=time;
					dirtyData=false;
					commissionData=Form1.commissionDate;
					displayData();
				}
				else
					txtSending.Text=rm.GetString("strFail");
			}
		}

		private void displayData()
		{
			ResourceManager rm=new ResourceManager("IrDABeamer.WinFormStrings",Assembly.GetExecutingAssembly());
			// Byte 2's high nibble is the month, and its low nibble with byte 3 is minutes since
			// midnight, e.g. 0x35, 0x2C gives month 3 and (5<<8)+44 = 1324 minutes, 22:04.
			int year=commissionData[0]+2000;
			int day=commissionData[1];
			int month=commissionData[2]>>4;
			int time_mins=((commissionData[2]&0x0f)<<8)+commissionData[3];
			int hour=time_mins/60;
			int mins=time_mins%60;
			try
			{
				DateTime dt=new DateTime(year,month,day,hour,mins,0);
				string commDateStr=dt.ToShortDateString();
				string commTimeStr=dt.ToShortTimeString();
				lblCommissioned.Text=rm.GetString("strCommissioned")+commDateStr+rm.GetString("strAt")+commTimeStr;
			}
			catch
			{
			}
			int i=0;
			strLocation="";
			// Reads characters up to the first zero byte or the end of the array.
			while(i<locale.Length && locale[i]!=0x00)
			{
				strLocation+=Convert.ToChar(locale[i]);
				i++;
			}
			txtLocation.Text=strLocation;
			Form1.strLocation=strLocation;
			this.Text=strLocation;
		}


		private void txtLocation_TextChanged(object sender, System.EventArgs e)
		{
			dirtyData=true;
		}

		private void frmCommission_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ResourceManager rm=new ResourceManager("IrDABeamer.WinFormStrings",Assembly.GetExecutingAssembly());
			if(dirtyData)
			{
				DialogResult result=MessageBox.Show(rm.GetString("strDirtyData"),rm.GetString("strWarning"),MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question,MessageBoxDefaultButton.Button1);
				// Yes keeps the form open and sends the current location, No closes without
				// sending, and Cancel keeps the form open.
				if(result==DialogResult.Yes)
				{
					e.Cancel=true; // do not quit if user clicked yes.
					btnCommissioned_Click(sender,e); //re-use code in button
				}
				if(result==DialogResult.Cancel)
					e.Cancel=true; //donot quit if Cancel clicked.

			}
		}
	}
}
