/*
 * Shows the valve usage counters stored in the shared Form1.permanentData byte buffer. The
 * constructor builds the controls, replaces label captions with localized strings, then decodes
 * big-endian fields at byte offsets 14 to 27 into the text boxes. Values are read only at
 * construction, so later changes to the buffer do not appear on an open form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.IO.Ports;
using System.Text;
using System.Resources;
using System.Reflection;
using System.Media;
using System.Net.IrDA;
using System.Net.Sockets;

namespace IRDABeamer
{
	public class ValveUsage : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblUsage;
		private System.Windows.Forms.Label lblStepperPulses;
		private System.Windows.Forms.Label lblHoursDisinfection;
		private System.Windows.Forms.Label lblHoursLastUse;
		/// <summary>
		/// The constructor overwrites the designer text of each text box with a decoded counter.
		/// </summary>
		private System.Windows.Forms.TextBox txtValveOn;
		private System.Windows.Forms.TextBox txtMinutesOn;
		private System.Windows.Forms.TextBox txtStepPulses;
		private System.Windows.Forms.TextBox txtHoursUsed;
		private System.Windows.Forms.Label lblActivation;
		private System.Windows.Forms.Label lblHours;
		private System.Windows.Forms.Label lblOnMinutes;
		private System.Windows.Forms.Label lblCount;
		private System.Windows.Forms.TextBox txtDayDisinfected;
		private System.Windows.Forms.TextBox txtDaysLastUsed;
		private System.Windows.Forms.Label lblDays;
		private System.Windows.Forms.TextBox txtHoursDisinfect;
		public ValveUsage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The resources are looked up by base name in the assembly that contains Form1, so
			// this name must match the embedded resource table.
			ResourceManager rm = new System.Resources.ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			lblUsage.Text = rm.GetString("strValveUsage");
			lblCount.Text = rm.GetString("strCount");
			lblHours.Text = rm.GetString("strHours");
			lblOnMinutes.Text = rm.GetString("strTotalMinutes");
			lblActivation.Text = rm.GetString("strActivation");
			lblStepperPulses.Text = rm.GetString("strStepperPulses");
			lblHoursDisinfection.Text = rm.GetString("strHoursDisinfected");
			lblHoursLastUse.Text = rm.GetString("strHoursLastUsed");
			lblDays.Text = rm.GetString("strWaitTimeDays");
			this.Text = Form1.strLocation;
			// Bytes 14 and 15 form a 16-bit count, for example 0x31 and 0xF2 give 12544 + 242 =
			// 12786.
			txtValveOn.Text = ((Form1.permanentData[14]<<8) + Form1.permanentData[15]).ToString(); //256 * value(14) + value(15)
			// Bytes 16 to 19 form a 32-bit big-endian value, with the high byte first, built in
			// UInt32 arithmetic.
			txtMinutesOn.Text = ((((UInt32)Form1.permanentData[16])<<24) + (((UInt32)Form1.permanentData[17])<<16) + (((UInt32)Form1.permanentData[18])<<8) + Form1.permanentData[19]).ToString();
			// The same four-byte big-endian layout is used here at offsets 20 to 23.
			UInt32 motorPulse = (((UInt32)Form1.permanentData[20]) << 24) + (((UInt32)Form1.permanentData[21]) << 16) + (((UInt32)Form1.permanentData[22]) << 8) + Form1.permanentData[23];
			txtStepPulses.Text = motorPulse.ToString();
			// Bytes 24 and 25 hold a total hour count that is split into remainder hours here and
			// whole days on the next line, for example 50 gives 2 hours and 2 days.
			txtHoursDisinfect.Text = (((Form1.permanentData[24] << 8) + Form1.permanentData[25])%24).ToString();
			txtDayDisinfected.Text = (((Form1.permanentData[24] << 8) + Form1.permanentData[25]) / 24).ToString();
			// Bytes 26 and 27 are split into hours and days in the same way.
			txtHoursUsed.Text = (((Form1.permanentData[26] << 8) + Form1.permanentData[27])%24).ToString();
			txtDaysLastUsed.Text = (((Form1.permanentData[26] << 8) + Form1.permanentData[27]) / 24).ToString();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtValveOn = new System.Windows.Forms.TextBox();
			this.lblUsage = new System.Windows.Forms.Label();
			this.txtMinutesOn = new System.Windows.Forms.TextBox();
			this.txtStepPulses = new System.Windows.Forms.TextBox();
			this.txtHoursUsed = new System.Windows.Forms.TextBox();
			this.lblStepperPulses = new System.Windows.Forms.Label();
			this.lblHoursDisinfection = new System.Windows.Forms.Label();
			this.lblHoursLastUse = new System.Windows.Forms.Label();
			this.txtHoursDisinfect = new System.Windows.Forms.TextBox();
			this.lblActivation = new System.Windows.Forms.Label();
			this.lblOnMinutes = new System.Windows.Forms.Label();
			this.lblCount = new System.Windows.Forms.Label();
			this.lblHours = new System.Windows.Forms.Label();
			this.txtDayDisinfected = new System.Windows.Forms.TextBox();
			this.txtDaysLastUsed = new System.Windows.Forms.TextBox();
			this.lblDays = new System.Windows.Forms.Label();
			// 
			// txtValveOn
			// 
			this.txtValveOn.Location = new System.Drawing.Point(40, 88);
			this.txtValveOn.Size = new System.Drawing.Size(48, 20);
			this.txtValveOn.Text = "12786";
			// 
			// lblUsage
			// 
			this.lblUsage.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold);
			this.lblUsage.Location = new System.Drawing.Point(8, 8);
			this.lblUsage.Size = new System.Drawing.Size(232, 32);
			this.lblUsage.Text = "Valve Usage Data";
			this.lblUsage.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// txtMinutesOn
			// 
			this.txtMinutesOn.Location = new System.Drawing.Point(120, 88);
			this.txtMinutesOn.Size = new System.Drawing.Size(80, 20);
			this.txtMinutesOn.Text = "657657764";
			// 
			// txtStepPulses
			// 
			this.txtStepPulses.Location = new System.Drawing.Point(144, 240);
			this.txtStepPulses.Size = new System.Drawing.Size(80, 20);
			this.txtStepPulses.Text = "2147483647";
			// 
			// txtHoursUsed
			// 
			this.txtHoursUsed.Location = new System.Drawing.Point(64, 184);
			this.txtHoursUsed.Size = new System.Drawing.Size(24, 20);
			this.txtHoursUsed.Text = "textBox5";
			// 
			// lblStepperPulses
			// 
			this.lblStepperPulses.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblStepperPulses.Location = new System.Drawing.Point(8, 240);
			this.lblStepperPulses.Size = new System.Drawing.Size(128, 32);
			this.lblStepperPulses.Text = "Stepper Motor Pulses";
			this.lblStepperPulses.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblHoursDisinfection
			// 
			this.lblHoursDisinfection.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblHoursDisinfection.Location = new System.Drawing.Point(96, 152);
			this.lblHoursDisinfection.Size = new System.Drawing.Size(136, 32);
			this.lblHoursDisinfection.Text = "Since Last Disinfection";
			// 
			// lblHoursLastUse
			// 
			this.lblHoursLastUse.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblHoursLastUse.Location = new System.Drawing.Point(96, 184);
			this.lblHoursLastUse.Size = new System.Drawing.Size(136, 32);
			this.lblHoursLastUse.Text = "Since Last activation";
			// 
			// txtHoursDisinfect
			// 
			this.txtHoursDisinfect.Location = new System.Drawing.Point(64, 152);
			this.txtHoursDisinfect.Size = new System.Drawing.Size(24, 20);
			this.txtHoursDisinfect.Text = "textBox1";
			// 
			// lblActivation
			// 
			this.lblActivation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.lblActivation.Location = new System.Drawing.Point(61, 48);
			this.lblActivation.Size = new System.Drawing.Size(112, 20);
			this.lblActivation.Text = "Activation";
			this.lblActivation.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.lblActivation.ParentChanged += new System.EventHandler(this.label1_ParentChanged);
			// 
			// lblOnMinutes
			// 
			this.lblOnMinutes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblOnMinutes.Location = new System.Drawing.Point(112, 72);
			this.lblOnMinutes.Size = new System.Drawing.Size(104, 16);
			this.lblOnMinutes.Text = "Total Minutes";
			this.lblOnMinutes.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblCount
			// 
			this.lblCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblCount.Location = new System.Drawing.Point(16, 72);
			this.lblCount.Size = new System.Drawing.Size(88, 16);
			this.lblCount.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblHours
			// 
			this.lblHours.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblHours.Location = new System.Drawing.Point(56, 136);
			this.lblHours.Size = new System.Drawing.Size(56, 16);
			this.lblHours.Text = "Hours";
			this.lblHours.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// txtDayDisinfected
			// 
			this.txtDayDisinfected.Location = new System.Drawing.Point(8, 152);
			this.txtDayDisinfected.Size = new System.Drawing.Size(40, 20);
			this.txtDayDisinfected.Text = "textBox1";
			// 
			// txtDaysLastUsed
			// 
			this.txtDaysLastUsed.Location = new System.Drawing.Point(8, 184);
			this.txtDaysLastUsed.Size = new System.Drawing.Size(40, 20);
			this.txtDaysLastUsed.Text = "textBox1";
			// 
			// lblDays
			// 
			this.lblDays.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblDays.Location = new System.Drawing.Point(0, 136);
			this.lblDays.Size = new System.Drawing.Size(56, 16);
			this.lblDays.Text = "label1";
			this.lblDays.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// ValveUsage
			// 
			this.ClientSize = new System.Drawing.Size(234, 288);
			this.Controls.Add(this.lblDays);
			this.Controls.Add(this.txtDaysLastUsed);
			this.Controls.Add(this.txtDayDisinfected);
			this.Controls.Add(this.lblHours);
			this.Controls.Add(this.lblCount);
			this.Controls.Add(this.lblOnMinutes);
			this.Controls.Add(this.lblActivation);
			this.Controls.Add(this.txtHoursDisinfect);
			this.Controls.Add(this.lblHoursLastUse);
			this.Controls.Add(this.lblHoursDisinfection);
			this.Controls.Add(this.lblStepperPulses);
			this.Controls.Add(this.txtHoursUsed);
			this.Controls.Add(this.txtStepPulses);
			this.Controls.Add(this.txtMinutesOn);
			this.Controls.Add(this.lblUsage);
			this.Controls.Add(this.txtValveOn);
			this.Text = "ValveUsage";

		}

		/// <summary>
		/// This handler is attached to lblActivation.ParentChanged in InitializeComponent, so
		/// removing it also means removing that subscription.
		/// </summary>
		private void label1_ParentChanged(object sender, System.EventArgs e)
		{

		}
	}
}
