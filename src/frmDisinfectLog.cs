/*
 * Shows one disinfection run logged by a valve as a bar chart of temperature against time that can
 * be scrolled, marks the run passed or failed, and can save it as a tab-separated text report. The
 * constructor unpacks the received bytes into recdData, length, date and the result label.
 * drawGraph paints from those fields on each Paint event and whenever the scroll bar moves,
 * starting at the sample the scroll value selects. mnuSave_Click builds the report from the same
 * fields plus the serial number and location captured at construction, and uses Fahrenheit when
 * the current culture is en-US.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Resources;

namespace IRDABeamer
{
	/// <summary>
	/// Summary description for frmDisinfectLog.
	/// </summary>
	public class frmDisinfectLog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Chart layout in pixels: bars grow up from y = 210 at one pixel per raw unit (half a
		/// degree C). Each sample takes BAR_WIDTH columns, so VISIBLE_BARS samples span 30 * 6 =
		/// 180 pixels, from X_ORIGIN 40 to X_END 220.
		/// </summary>
		private const int Y_ORIGIN = 210;
		private const int X_ORIGIN = 40;
		private const int BAR_WIDTH = 6;
		private const int OFFSET = 50;
		private const int VISIBLE_BARS = 30;
		private const int Y_TOP = 50;
		private const int X_END = 220;

		private const int AXIS_LENGTH = 5;

		private const int X_TITLE_X = 100;
		private const int X_TITLE_Y = 228;

		private const int X_DIVS_Y = 217;
		private const int X_DIVS_X = 38;

		/// <summary>
		/// Y_TARGET is where the old 60 degree target line falls: 210 - (60 * 2 - 50) = 140.
		/// </summary>
		private const int Y_TARGET = 140;
		private const int Y_UNITS_Y = 200;
		private const int Y_UNITS_X = 20;

		/// <summary>
		/// Celsius labels start at 30 at y = 200 because 30 C is raw 60, drawn 10 pixels high.
		/// MAJOR is 20 pixels, which is 20 half degrees, so each label step is 10 C. The Fahrenheit
		/// scale uses 22 pixels per 20 F, close to the 22.2 half degrees that 20 F spans.
		/// </summary>
		private const int Y_DIVS_Y = 200;
		private const int Y_DIVS_Y_F = 206;
		private const int Y_DIVS_X = 32;
		private const int MAJOR = 20;
		private const int MAJOR_F = 22;

		private const int SCALE_START = 30;
		private const int SCALE_START_F = 80;
		private const int NO_Y_DIVS = 7;

		/// <summary>
		/// Valves at this version or later carry their target in Form1.disinfectionConfig[2]; older
		/// valves use OLDTARGET degrees.
		/// </summary>
		private const int DISINFECTION_CONFIG_VERSION = 3;

		private const int OLDTARGET = 60;


		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle1;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle2;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.Label lblDisinfectDate;
		private System.Windows.Forms.Label lblDisinfectionLog;
		private System.Windows.Forms.HScrollBar hsbGraph;
		private System.Windows.Forms.Label lblFail;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;


		private string strOutput;
		private string path;
		/// <summary>
		/// One byte per 30 seconds in half degrees C; only the first length entries are valid, so a
		/// run holds at most 120 samples.
		/// </summary>
		private byte[] recdData = new byte[120];
		private int length;
		private int serialNo;
		/// <summary>
		/// Location text copied from Form1.locality, read up to its first zero byte when saving.
		/// </summary>
		private byte[] location = new byte[17];
		private string strDate;
		private DateTime date;
		private string lang;
		/// <summary>
		/// True for the en-US culture; both the chart's y axis and the saved report then use
		/// Fahrenheit.
		/// </summary>
		private bool F;
		private Graphics grafix;
		private System.Windows.Forms.MenuItem mnuSave;

		public frmDisinfectLog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// recvData is the valve's log of its last run: the trigger's time stamp as
		/// Utility.compactTime packs it, the user ID, the number of samples, then one temperature
		/// in half degrees C every 30 seconds.
		/// </summary>
		public frmDisinfectLog(byte[] recvData, int serialNo)
		{
			InitializeComponent();
			ResourceManager resources = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			this.Text = Form1.strLocation;
			this.serialNo = serialNo;
			Array.Copy(Form1.locality, this.location, this.location.Length);
			this.date = Utility.expandTime(recvData, 0);
			this.strDate = this.date.ToShortDateString();
			this.lblDisinfectDate.Text = this.strDate + resources.GetString("strAt") + this.date.ToShortTimeString();
			// Byte 6 holds the sample count and the samples start at byte 7, so recvData must hold
			// at least 7 + length bytes, and length can be at most 120, or Array.Copy throws.
			this.length = recvData[6];
			Array.Copy(recvData, 7, this.recdData, 0, this.length);
			// The run passed when it reached the target that drawGraph marks.
			int target = OLDTARGET;
			// target is in whole degrees C while samples are in half degrees, hence the test
			// against target * 2. With target 60, any sample of 120 or more marks the run passed;
			// with no samples the label stays at failed.
			if(Form1.valveVersion >= DISINFECTION_CONFIG_VERSION)
				target = Form1.disinfectionConfig[2];
			this.lblFail.Text = resources.GetString("strDisFailed");
			for(int i = 0; i < this.length; i++)
			{
				if(this.recdData[i] >= target * 2)
					this.lblFail.Text = resources.GetString("strDisPassed");
			}
			this.lang = System.Globalization.CultureInfo.CurrentCulture.Name;
			this.F = (this.lang == "en-US");
			// The last scroll position shows the last VISIBLE_BARS samples.
			this.hsbGraph.Maximum = Math.Max(this.length - VISIBLE_BARS, 0) + this.hsbGraph.LargeChange - 1;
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof( frmDisinfectLog ) );
			this.dataGridTableStyle1 = new System.Windows.Forms.DataGridTableStyle();
			this.dataGridTableStyle2 = new System.Windows.Forms.DataGridTableStyle();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.mnuSave = new System.Windows.Forms.MenuItem();
			this.lblDisinfectDate = new System.Windows.Forms.Label();
			this.lblDisinfectionLog = new System.Windows.Forms.Label();
			this.hsbGraph = new System.Windows.Forms.HScrollBar();
			this.lblFail = new System.Windows.Forms.Label();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.mainMenu1.MenuItems.Add(this.mnuFile);
			this.mnuFile.Enabled = ((bool)(resources.GetObject("mnuFile.Enabled")));
			this.mnuFile.MenuItems.Add(this.mnuSave);
			this.mnuFile.Text = resources.GetString("mnuFile.Text");
			this.mnuSave.Enabled = ((bool)(resources.GetObject("mnuSave.Enabled")));
			this.mnuSave.Text = resources.GetString("mnuSave.Text");
			this.mnuSave.Click += new System.EventHandler(this.mnuSave_Click);
			this.lblDisinfectDate.Enabled = ((bool)(resources.GetObject("lblDisinfectDate.Enabled")));
			this.lblDisinfectDate.Font = ((System.Drawing.Font)(resources.GetObject("lblDisinfectDate.Font")));
			this.lblDisinfectDate.Location = ((System.Drawing.Point)(resources.GetObject("lblDisinfectDate.Location")));
			this.lblDisinfectDate.Size = ((System.Drawing.Size)(resources.GetObject("lblDisinfectDate.Size")));
			this.lblDisinfectDate.Text = resources.GetString("lblDisinfectDate.Text");
			this.lblDisinfectDate.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblDisinfectDate.TextAlign")));
			this.lblDisinfectDate.Visible = ((bool)(resources.GetObject("lblDisinfectDate.Visible")));
			this.lblDisinfectionLog.Enabled = ((bool)(resources.GetObject("lblDisinfectionLog.Enabled")));
			this.lblDisinfectionLog.Font = ((System.Drawing.Font)(resources.GetObject("lblDisinfectionLog.Font")));
			this.lblDisinfectionLog.Location = ((System.Drawing.Point)(resources.GetObject("lblDisinfectionLog.Location")));
			this.lblDisinfectionLog.Size = ((System.Drawing.Size)(resources.GetObject("lblDisinfectionLog.Size")));
			this.lblDisinfectionLog.Text = resources.GetString("lblDisinfectionLog.Text");
			this.lblDisinfectionLog.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblDisinfectionLog.TextAlign")));
			this.lblDisinfectionLog.Visible = ((bool)(resources.GetObject("lblDisinfectionLog.Visible")));
			this.hsbGraph.Enabled = ((bool)(resources.GetObject("hsbGraph.Enabled")));
			this.hsbGraph.LargeChange = 2;
			this.hsbGraph.Location = ((System.Drawing.Point)(resources.GetObject("hsbGraph.Location")));
			this.hsbGraph.Maximum = 91;
			this.hsbGraph.Size = ((System.Drawing.Size)(resources.GetObject("hsbGraph.Size")));
			this.hsbGraph.SmallChange = 2;
			this.hsbGraph.Visible = ((bool)(resources.GetObject("hsbGraph.Visible")));
			this.hsbGraph.ValueChanged += new System.EventHandler(this.hsbGraph_ValueChanged);
			this.lblFail.Enabled = ((bool)(resources.GetObject("lblFail.Enabled")));
			this.lblFail.Font = ((System.Drawing.Font)(resources.GetObject("lblFail.Font")));
			this.lblFail.Location = ((System.Drawing.Point)(resources.GetObject("lblFail.Location")));
			this.lblFail.Size = ((System.Drawing.Size)(resources.GetObject("lblFail.Size")));
			this.lblFail.Text = resources.GetString("lblFail.Text");
			this.lblFail.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblFail.TextAlign")));
			this.lblFail.Visible = ((bool)(resources.GetObject("lblFail.Visible")));
			this.openFileDialog1.Filter = resources.GetString("openFileDialog1.Filter");
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.lblFail);
			this.Controls.Add(this.hsbGraph);
			this.Controls.Add(this.lblDisinfectionLog);
			this.Controls.Add(this.lblDisinfectDate);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Menu = this.mainMenu1;
			this.Text = resources.GetString("$this.Text");
			this.Visible = ((bool)(resources.GetObject("$this.Visible")));
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmDisinfectLog_Paint);
		}
		#endregion

		private void mnuSave_Click(object sender, System.EventArgs e)
		{
			ResourceManager resources = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			string valveLocation = null;

			// Characters are taken up to the first zero byte; if the first byte is zero,
			// valveLocation stays null, which selects the default file name below.
			int i = 0;

			while(this.location[i] != 0)
			{
				valveLocation = valveLocation  +  Convert.ToChar(this.location[i]);
				i++;			
			}
	
			this.strOutput = resources.GetString("strSerial") + ": " + this.serialNo.ToString() + "\r\n";
			this.strOutput = this.strOutput + resources.GetString("strLocation") + ": " + valveLocation + "\r\n";
			this.strOutput = this.strOutput + this.lblDisinfectDate.Text + "\r\n";
			this.strOutput = this.strOutput + this.lblFail.Text + "\r\n";
		
		
			// Integer division runs throughout, so the half degree is dropped before converting:
			// raw 121 gives 121 / 2 = 60, then 60 * 9 / 5 = 108, plus 32 = 140 F.
			if(F)
			{
				this.strOutput = this.strOutput + "Time(s)" + '\t' + "Temp.(F)" + '\r' + '\n';

				// The time column is in seconds from 0, each sample 30 s after the previous one.
				int time = 0;
				for(i = 0; i < this.length; i++)
				{
					int temp = (this.recdData[i] /2 * 9 / 5) + 32;
					this.strOutput = this.strOutput + Convert.ToString(time) + '\t' + Convert.ToString(temp) + '\r' + '\n';
					time = time + 30;
				}
			
			}
			else
			{
				this.strOutput = this.strOutput + "Time(s)" + '\t' + "Temp.(C)" + '\r' + '\n';

				int time = 0;
				for(i = 0; i < this.length; i++)
				{
					int temp = (this.recdData[i] /2);
					this.strOutput = this.strOutput + Convert.ToString(time) + '\t' + Convert.ToString(temp) + '\r' + '\n';
					time = time + 30;
				}
			}


			this.path = "My Documents\\Valvivel Sense\\";

			// Creates the report folder if it is absent; the dialog below starts in the rooted
			// form of the same folder.
			if(!Directory.Exists(this.path))
			{
				Directory.CreateDirectory(this.path);
			}

			if(valveLocation ==  null)
				valveLocation = resources.GetString("strLocation") + " " + this.strDate;
			else
				valveLocation = valveLocation + " " + this.strDate;
			// Short dates can contain '/', which a file name cannot, so slashes become dashes.
			valveLocation = valveLocation.Replace("/", "-");

			SaveFileDialog fileDialog = new SaveFileDialog();
			fileDialog.FileName = valveLocation;
			fileDialog.InitialDirectory = @"\My Documents\Valvivel Sense\";
			fileDialog.Filter = "Log files (*.txt)|*.txt|All files (*.*)|*.*";
			fileDialog.FilterIndex = 1;

			if(fileDialog.ShowDialog() == DialogResult.OK)
			{
				if(fileDialog.FileName != "")
				{
					this.path = fileDialog.FileName;
				}

				// File.CreateText replaces any existing file at that path.
				using(StreamWriter sw = File.CreateText(this.path))
				{
					sw.Write(this.strOutput);
					sw.Close();
				}
			}
		}

		/// <summary>
		/// Draws on a Graphics taken from the form and disposes the pen, font, brushes and Graphics
		/// at the end.
		/// </summary>
		private void drawGraph()
		{
			ResourceManager resources = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			this.grafix = CreateGraphics();
			Pen pen = new Pen(System.Drawing.Color.Black);
			int length = this.length;

			Font font = new Font("Microsoft Sans Serif", 7, FontStyle.Regular);
			SolidBrush brush = new SolidBrush(System.Drawing.Color.Black);
			SolidBrush barBrush = new SolidBrush(System.Drawing.Color.Blue);

			int j = 0;
			// j counts drawn bars, so sample hsbGraph.Value lands on X_ORIGIN. Each bar is
			// AXIS_LENGTH (5) pixels wide in a 6 pixel slot, leaving a one pixel gap; raw 120
			// gives a bar 70 pixels tall, reaching y = 140.
			for(int i = this.hsbGraph.Value; i < length; i++)
			{
				// Samples below raw 50 draw as zero-height bars; recdData keeps them as measured
				// for the saved report.
				int height = this.recdData[i] - 50;
				if(height < 0)
				{
					height = 0;
				}
					//graph the data
				this.grafix.FillRectangle(barBrush, X_ORIGIN + (j * BAR_WIDTH),
					Y_ORIGIN - height, AXIS_LENGTH, height);
				j++;			
			}

			//y-axis
			this.grafix.DrawLine(pen, X_ORIGIN, Y_TOP, X_ORIGIN, Y_ORIGIN);

			//x-axis
			this.grafix.DrawLine(pen, X_ORIGIN, Y_ORIGIN, X_END, Y_ORIGIN);

			// Two samples make one minute, so ticks fall on every second bar and are labelled in
			// minutes from Value / 2; at Value 10 the first tick reads 5.
			int timeBase = this.hsbGraph.Value/2;
			// Raising length to 30 keeps the tick row across the full axis width for short runs.
			if(length < 30)
				length = 30;

			//draw the divisions for the x axis
			for(int i = 0; i <= length; i = i+2)
			{
				this.grafix.DrawLine(pen, X_ORIGIN + (i * BAR_WIDTH), Y_ORIGIN,
					X_ORIGIN + (i * BAR_WIDTH), Y_ORIGIN + AXIS_LENGTH);
				this.grafix.DrawString(timeBase.ToString(), font, brush, X_DIVS_X+i*BAR_WIDTH, X_DIVS_Y);
				timeBase++;
			}

			//print title
			this.grafix.DrawString(resources.GetString("strTime"), font, brush, X_TITLE_X, X_TITLE_Y);

			if(this.F)
			{
				//draw the divisions for the y axis
				timeBase = 0;
				// Seven Fahrenheit labels, 80 to 200 in steps of 20.
				for(int i = 0; i <= 6; i++)
				{
					this.grafix.DrawLine(pen, Y_DIVS_X, Y_DIVS_Y_F-MAJOR_F*i, X_ORIGIN, Y_DIVS_Y_F-MAJOR_F*i);
					this.grafix.DrawString((timeBase*20+SCALE_START_F).ToString(), font, brush, Y_UNITS_X, Y_DIVS_Y_F-MAJOR_F*i);
					timeBase++;
				}	
			}
			else
			{
				//draw the divisions for the y axis
				timeBase = 0;
				// NO_Y_DIVS + 1 = 8 Celsius labels, 30 to 100 in steps of 10.
				for(int i = 0; i <= NO_Y_DIVS; i++)
				{
					this.grafix.DrawLine(pen, Y_DIVS_X, Y_DIVS_Y-MAJOR*i, X_ORIGIN, Y_DIVS_Y-MAJOR*i);
					this.grafix.DrawString((timeBase*10+SCALE_START).ToString(), font, brush, Y_UNITS_X, Y_DIVS_Y-MAJOR*i);
					timeBase++;
				}
			}

			pen.Color = Color.Red;
			if(Form1.valveVersion >= DISINFECTION_CONFIG_VERSION)
			{
				// The target line uses the same mapping as the bars, y = Y_ORIGIN - (target * 2 -
				// 50); target 70 gives 210 - 90 = 120.
				this.grafix.DrawLine(pen, Y_DIVS_X, Y_ORIGIN - (Form1.disinfectionConfig[2]*2-50), X_END, Y_ORIGIN - (Form1.disinfectionConfig[2]*2-50));
			}
			else
			{
				this.grafix.DrawLine(pen, Y_DIVS_X, Y_TARGET,X_END, Y_TARGET);
			}
			pen.Dispose();
			font.Dispose();
			brush.Dispose();
			barBrush.Dispose();
			this.grafix.Dispose();
		}
		
		private void hsbGraph_ValueChanged(object sender, System.EventArgs e)
		{	
			// Only the chart area is invalidated, and Update repaints it at once, so the old bars
			// are erased before drawGraph draws the new window.
			System.Drawing.Rectangle rect = new Rectangle(Y_DIVS_X, Y_TOP,X_END, X_TITLE_Y);
			this.Invalidate(rect);
			this.Update();
			this.drawGraph();			
		}

		private void frmDisinfectLog_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Nothing drawn through CreateGraphics persists, so every paint draws the chart again.
			this.drawGraph();
		}
	}
}
