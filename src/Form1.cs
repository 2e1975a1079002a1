/*
 * Logs a user in against a password file, then reads the valve over infrared, block by block, into
 * the public static fields that every screen opened from here works on. The read button is enabled
 * only after a login succeeds. The screen buttons appear only after a read that got an answer for
 * every block. fetchData and sendData share one private exchange: it sends a fixed-length frame,
 * reads a length-prefixed answer and records in success whether an answer came, which getSuccess
 * then reports for the latest call only.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Resources;
using System.Net.IrDA;

namespace IRDABeamer
{
	/// <summary>
	/// The main window: logs the user in, reads the valve over infrared into the shared data the
	/// screens work on, and opens those screens. The other screens create a Form1 only to reach the
	/// infrared link through fetchData, sendData and getSuccess.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Service name handed to IrDAClient on every exchange.
		/// </summary>
		private const string SERVICE_NAME = "Valve";
		private System.Windows.Forms.Label lblUserID;
		private System.Windows.Forms.TextBox txtUserID;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Button btnEnter;
		private System.Windows.Forms.Button btnRead;
		private System.Windows.Forms.TextBox txtSending;
		private System.Windows.Forms.Button btnValve;
		private System.Windows.Forms.Button btnShower;
		private System.Windows.Forms.Button btnBath;
		private System.Windows.Forms.Button btnInterface;
		private System.Windows.Forms.Button btnDisinfection;
		private System.Windows.Forms.Button btnEngineer;
		#region valve data shared by the screens
		public static string strLocation;
		public static byte[] permanentData;
		public static byte[] volatileValveData;
		public static byte[] locality;
		public static byte[] shower;
		public static byte[] bath;
		public static byte[] flowTimes;
		/// <summary>
		/// Only the first byte of the calibration answer is kept here.
		/// </summary>
		public static byte calibration;
		public static byte[] disinfectionConfig;
		public static byte[] commissionDate;
		public static byte[] serviceDate;
		public static byte[] serviceID;
		public static byte[] valvePrimaryData;
		/// <summary>
		/// Set by btnRead_Click from permanentData: the type from index 9, the version from index
		/// 11.
		/// </summary>
		public static int valveVersion;
		public static int valveType;
		/// <summary>
		/// Bytes 12 and 13 of permanentData read as one big-endian number, so 0x01 then 0x02 gives
		/// 258.
		/// </summary>
		public static int UsagePresent;
		#endregion
		#region private fields
		private bool success;	// whether the last exchange got an answer
		private int userID;
		private int access;		// 2 engineer, 1 user
		private int outlets;	// 0x01 shower, 0x02 bath
		#endregion

		public Form1()
		{
			InitializeComponent();
			ResourceManager rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			this.lblUserID.Text = rm.GetString("strUserID");
			this.lblPassword.Text = rm.GetString("strPassword");
			this.btnEnter.Text = rm.GetString("strEnter");
			this.btnRead.Text = rm.GetString("strRead");
			this.btnValve.Text = rm.GetString("strValve");
			this.btnShower.Text = rm.GetString("strShower");
			this.btnBath.Text = rm.GetString("strBath");
			this.btnInterface.Text = rm.GetString("strFlowTime");
			this.btnDisinfection.Text = rm.GetString("strDisinfection");
			this.btnEngineer.Text = rm.GetString("strEngineer");
		}

		/// <summary>
		/// Main sets the password file path before the form runs, since btnEnter_Click opens it.
		/// The leading backslash is trimmed because Path.Combine returns the second path alone when
		/// it is rooted, which would drop the program's folder.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// the password file ships beside the program
			Utility.strPWordFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Utility.strPWordPath.TrimStart('\\'));
			Application.Run(new Form1());
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// Read starts disabled and every screen button starts hidden; btnEnter_Click and
		/// btnRead_Click change them later. Both entry boxes route keys through txtNumber_KeyPress,
		/// and their input is capped at 4 digits for the ID and 5 for the password.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblUserID = new System.Windows.Forms.Label();
			this.txtUserID = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.btnEnter = new System.Windows.Forms.Button();
			this.btnRead = new System.Windows.Forms.Button();
			this.txtSending = new System.Windows.Forms.TextBox();
			this.btnValve = new System.Windows.Forms.Button();
			this.btnShower = new System.Windows.Forms.Button();
			this.btnBath = new System.Windows.Forms.Button();
			this.btnInterface = new System.Windows.Forms.Button();
			this.btnDisinfection = new System.Windows.Forms.Button();
			this.btnEngineer = new System.Windows.Forms.Button();
			// 
			// lblUserID
			// 
			this.lblUserID.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblUserID.Location = new System.Drawing.Point(8, 16);
			this.lblUserID.Size = new System.Drawing.Size(104, 20);
			this.lblUserID.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtUserID
			// 
			this.txtUserID.Location = new System.Drawing.Point(120, 16);
			this.txtUserID.MaxLength = 4;
			this.txtUserID.Size = new System.Drawing.Size(64, 20);
			this.txtUserID.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtNumber_KeyPress);
			// 
			// lblPassword
			// 
			this.lblPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblPassword.Location = new System.Drawing.Point(8, 44);
			this.lblPassword.Size = new System.Drawing.Size(104, 20);
			this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(120, 44);
			this.txtPassword.MaxLength = 5;
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(64, 20);
			this.txtPassword.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtNumber_KeyPress);
			// 
			// btnEnter
			// 
			this.btnEnter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnEnter.Location = new System.Drawing.Point(24, 76);
			this.btnEnter.Size = new System.Drawing.Size(88, 24);
			this.btnEnter.Click += new System.EventHandler(this.btnEnter_Click);
			// 
			// btnRead
			// 
			this.btnRead.Enabled = false;
			this.btnRead.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnRead.Location = new System.Drawing.Point(128, 76);
			this.btnRead.Size = new System.Drawing.Size(88, 24);
			this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
			// 
			// txtSending
			// 
			this.txtSending.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.txtSending.Location = new System.Drawing.Point(16, 112);
			this.txtSending.ReadOnly = true;
			this.txtSending.Size = new System.Drawing.Size(200, 20);
			this.txtSending.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// btnValve
			// 
			this.btnValve.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnValve.Location = new System.Drawing.Point(16, 148);
			this.btnValve.Size = new System.Drawing.Size(96, 24);
			this.btnValve.Visible = false;
			this.btnValve.Click += new System.EventHandler(this.btnValve_Click);
			// 
			// btnShower
			// 
			this.btnShower.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnShower.Location = new System.Drawing.Point(120, 148);
			this.btnShower.Size = new System.Drawing.Size(96, 24);
			this.btnShower.Visible = false;
			this.btnShower.Click += new System.EventHandler(this.btnShower_Click);
			// 
			// btnBath
			// 
			this.btnBath.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnBath.Location = new System.Drawing.Point(16, 184);
			this.btnBath.Size = new System.Drawing.Size(96, 24);
			this.btnBath.Visible = false;
			this.btnBath.Click += new System.EventHandler(this.btnBath_Click);
			// 
			// btnInterface
			// 
			this.btnInterface.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnInterface.Location = new System.Drawing.Point(120, 184);
			this.btnInterface.Size = new System.Drawing.Size(96, 24);
			this.btnInterface.Visible = false;
			this.btnInterface.Click += new System.EventHandler(this.btnInterface_Click);
			// 
			// btnDisinfection
			// 
			this.btnDisinfection.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnDisinfection.Location = new System.Drawing.Point(16, 220);
			this.btnDisinfection.Size = new System.Drawing.Size(96, 24);
			this.btnDisinfection.Visible = false;
			this.btnDisinfection.Click += new System.EventHandler(this.btnDisinfection_Click);
			// 
			// btnEngineer
			// 
			this.btnEngineer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.btnEngineer.Location = new System.Drawing.Point(120, 220);
			this.btnEngineer.Size = new System.Drawing.Size(96, 24);
			this.btnEngineer.Visible = false;
			this.btnEngineer.Click += new System.EventHandler(this.btnEngineer_Click);
			// 
			// Form1
			// 
			this.ClientSize = new System.Drawing.Size(234, 288);
			this.Controls.Add(this.btnEngineer);
			this.Controls.Add(this.btnDisinfection);
			this.Controls.Add(this.btnInterface);
			this.Controls.Add(this.btnBath);
			this.Controls.Add(this.btnShower);
			this.Controls.Add(this.btnValve);
			this.Controls.Add(this.txtSending);
			this.Controls.Add(this.btnRead);
			this.Controls.Add(this.btnEnter);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.txtUserID);
			this.Controls.Add(this.lblUserID);
			this.Text = "IrDA Beamer";
		}

		/// <summary>
		/// Sends a read command for a block and returns the valve's answer from index 0. Without an
		/// answer the result is all zeros and getSuccess() is false.
		/// </summary>
		public byte[] fetchData(byte block, byte command)
		{
			// The frame is always BUFFER_LENGTH bytes; everything after the block and command
			// stays zero.
			byte[] frame = new byte[Utility.BUFFER_LENGTH];
			frame[0] = block;
			frame[1] = command;
			return exchange(frame);
		}

		/// <summary>
		/// Sends a whole frame; true when the valve took it.
		/// </summary>
		public bool sendData(byte[] frame)
		{
			// A failed exchange returns all zeros, so answer[0] alone cannot tell a failure from a
			// reply; success is checked first.
			byte[] answer = exchange(frame);
			return success && answer[0] != Utility.ERROR;
		}

		public bool getSuccess()
		{
			return success;
		}

		// One frame out and one answer back over the infrared link. The answer comes as a frame
		// too: block, command, the length of the data, then the data.
		private byte[] exchange(byte[] frame)
		{
			// The answer is at least BUFFER_LENGTH long, so callers can index fixed positions even
			// when the valve sends fewer bytes; it grows only for a longer answer.
			byte[] answer = new byte[Utility.BUFFER_LENGTH];
			// Cleared first so that a failed exchange never reports the success of the one before
			// it.
			success = false;
			try
			{
				// Connecting throws SocketException when no device answers; that and any
				// IOException both end in the all-zero result.
				IrDAClient client = new IrDAClient(SERVICE_NAME);
				try
				{
					Stream link = client.GetStream();
					link.Write(frame, 0, Utility.BUFFER_LENGTH);
					// The inner call takes the 3-byte header, whose third byte is the data length;
					// the echoed block and command are dropped. A header of 0x00, 0x15, 1 reads
					// one more byte.
					byte[] data = receive(link, receive(link, 3)[2]);
					if (data.Length > answer.Length)
						answer = new byte[data.Length];
					Array.Copy(data, answer, data.Length);
					success = true;
				}
				finally
				{
					// Each exchange uses its own connection, which is closed here even when
					// reading fails.
					client.Close();
				}
			}
			catch (System.Net.Sockets.SocketException)
			{
			}
			catch (IOException)
			{
			}
			return answer;
		}

		/// <summary>
		/// Loops because Stream.Read may deliver fewer bytes than asked. A read of 0 means the link
		/// closed early and becomes an IOException, which exchange catches. A count of 0 returns an
		/// empty array without reading.
		/// </summary>
		private static byte[] receive(Stream link, int count)
		{
			byte[] data = new byte[count];
			for (int got = 0, n; got < count; got += n)
			{
				n = link.Read(data, got, count - got);
				if (n == 0)
					throw new IOException();
			}
			return data;
		}

		// a read that gets no answer ends the whole valve read
		private byte[] read(byte block, byte command)
		{
			// An ERROR answer still counts as an answer here; only a missing one throws, which
			// btnRead_Click turns into the failed message.
			byte[] data = fetchData(block, command);
			if (!success)
				throw new IOException();
			return data;
		}

		/// <summary>
		/// Logs in: the admin password opens the user list; otherwise the ID must be in that list,
		/// and the engineer password gives access 2, no password access 1.
		/// </summary>
		private void btnEnter_Click(object sender, System.EventArgs e)
		{
			ResourceManager rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			StreamReader sr = File.OpenText(Utility.strPWordFile);
			// the password lines have prefixes of 6 and 9 characters, as frmPasswords cuts them
			string adminPWord = sr.ReadLine().Substring(6);
			string techPWord = sr.ReadLine().Substring(9);
			bool known = false;
			string s;
			// Every remaining line is a user row. Only the text after its last space is compared,
			// so a row with no space is compared whole, because LastIndexOf gives -1 and the
			// substring starts at 0.
			while ((s = sr.ReadLine()) != null)
			{
				// frmAdmin puts each user's ID after the last space of the row
				if (s.Substring(s.LastIndexOf(" ") + 1) == txtUserID.Text)
					known = true;
			}
			sr.Close();
			// The admin password is tested first and ignores the ID, so it opens the user list
			// even for an unknown ID, and it never enables reading.
			if (txtPassword.Text == adminPWord)
			{
				txtSending.Text = "";
				frmAdmin admin = new frmAdmin();
				admin.ShowDialog();
			}
			else if (known && txtUserID.Text != "" && (txtPassword.Text == techPWord || txtPassword.Text == ""))
			{
				userID = Convert.ToInt32(txtUserID.Text);
				// An empty password gives access 1 and the engineer password gives 2, which later
				// shows the engineer button.
				access = txtPassword.Text == techPWord ? 2 : 1;
				txtSending.Text = "OK";
				btnRead.Enabled = true;
				// Hiding the screens on every login forces a fresh read before any screen opens.
				showScreens(false);
			}
			else
			{
				txtSending.Text = rm.GetString("strRefused");
				btnRead.Enabled = false;
				showScreens(false);
			}
			// Cleared after every attempt, whatever the outcome.
			txtPassword.Text = "";
		}

		/// <summary>
		/// Reads every block the screens show. A block the valve lacks answers Utility.ERROR first,
		/// and its screen is not offered.
		/// </summary>
		private void btnRead_Click(object sender, System.EventArgs e)
		{
			ResourceManager rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			txtSending.Text = rm.GetString("strReading");
			showScreens(false);
			// Repaints now so the reading message shows before the infrared calls block the UI
			// thread.
			this.Update();
			try
			{
				byte[] temp = read(Utility.VALVE_CONFIG, Utility.VALVE_CONFIG_READ);
				// The config block must be present. Unlike shower, bath and flow times, its ERROR
				// answer fails the whole read.
				if (temp[0] == Utility.ERROR)
					throw new IOException();
				// the settings, then the location ID, zero-terminated
				volatileValveData = new byte[Utility.VALVE_LENGTH];
				Array.Copy(temp, volatileValveData, Utility.VALVE_LENGTH);
				// One byte longer than the longest location and left zero, so the scan below stops
				// even when the location fills all MAX_LOCATION_LEN bytes.
				locality = new byte[Utility.MAX_LOCATION_LEN + 1];
				Array.Copy(temp, Utility.VALVE_LENGTH, locality, 0, Utility.MAX_LOCATION_LEN);
				strLocation = "";
				for (int i = 0; locality[i] != 0x00; i++)
					strLocation += Convert.ToChar(locality[i]);
				// serial number, manufacture date, firmware type, firmware version and interface
				// version, then the usage counters from index 14
				permanentData = new byte[28];
				// Each read returns a buffer at least BUFFER_LENGTH long, and only its leading
				// bytes are copied: 4 + 4 + 6 + 14 = 28.
				Array.Copy(read(Utility.SINGLE_COMMAND, Utility.SERIAL_NO_READ), 0, permanentData, 0, 4);
				Array.Copy(read(Utility.SINGLE_COMMAND, Utility.MANUFACTURE_DATE_READ), 0, permanentData, 4, 4);
				Array.Copy(read(Utility.SINGLE_COMMAND, Utility.FIRMWARE_READ), 0, permanentData, 8, 6);
				Array.Copy(read(Utility.SINGLE_COMMAND, Utility.VALVE_USE_LOG_READ), 0, permanentData, 14, 14);
				valveType = permanentData[9];
				valveVersion = permanentData[11];
				UsagePresent = (permanentData[12] << 8) + permanentData[13];
				valvePrimaryData = read(Utility.SINGLE_COMMAND, Utility.CONFIG_TYPE_READ);
				calibration = read(Utility.SINGLE_COMMAND, Utility.VALVE_CAL_READ)[0];
				// a configuration write copies the frame from index 3 over this block
				disinfectionConfig = new byte[Utility.BUFFER_LENGTH - 3];
				// Copying exactly BUFFER_LENGTH - 3 bytes keeps the array that size whatever the
				// answer's length.
				Array.Copy(read(Utility.SINGLE_COMMAND, Utility.DISINFECTION_CONFIG_READ), disinfectionConfig, disinfectionConfig.Length);
				commissionDate = read(Utility.COMMISSION, Utility.COMMISSION_DATE_READ);
				serviceDate = read(Utility.SERVICE, Utility.SERVICE_DATE_READ);
				serviceID = read(Utility.SERVICE, Utility.SERVICE_ID_READ);
				// These keep the whole answer, ERROR included, so their first byte decides below
				// which screens are offered.
				shower = read(Utility.SHOWER_CONFIG, Utility.SHOWER_READ);
				bath = read(Utility.BATH_CONFIG, Utility.BATH_READ);
				flowTimes = read(Utility.SINGLE_COMMAND, Utility.INTERFACE_READ);
			}
			catch (IOException)
			{
				// Statics filled before the failure keep their new values, while the screen
				// buttons stay hidden and outlets keeps its earlier value.
				txtSending.Text = rm.GetString("strFail");
				return;
			}
			// Rebuilt on each successful read: 0x01 when the shower answered and 0x02 for the
			// bath, so a valve with both gives 0x03.
			outlets = 0;
			if (shower[0] != Utility.ERROR)
				outlets |= 0x01;
			if (bath[0] != Utility.ERROR)
				outlets |= 0x02;
			this.Text = strLocation;
			txtSending.Text = "OK";
			showScreens(true);
		}

		/// <summary>
		/// With read false every button is hidden. The &amp;&amp; short-circuits before flowTimes
		/// is touched, and flowTimes stays null until the first read gets that far.
		/// </summary>
		private void showScreens(bool read)
		{
			btnValve.Visible = read;
			btnShower.Visible = read && (outlets & 0x01) == 0x01;
			btnBath.Visible = read && (outlets & 0x02) == 0x02;
			btnInterface.Visible = read && flowTimes[0] != Utility.ERROR;
			btnDisinfection.Visible = read;
			btnEngineer.Visible = read && access == 2;
		}

		private void txtNumber_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Both entry boxes share the digit filter in Utility.textBoxNumerals.
			Utility.textBoxNumerals(e);
		}

		private void btnValve_Click(object sender, System.EventArgs e)
		{
			// Each screen is modal and works on the shared static fields.
			Valve panel = new Valve();
			panel.ShowDialog();
		}

		private void btnShower_Click(object sender, System.EventArgs e)
		{
			ResourceManager rm = new ResourceManager("IrDABeamer.WinFormStrings", typeof(Form1).Assembly);
			// as on ValvivelInterface: the outlet word where the shower is the only outlet
			Shower panel = new Shower(access, rm.GetString(outlets == 0x01 ? "strOutlet" : "strShower"));
			panel.ShowDialog();
		}

		private void btnBath_Click(object sender, System.EventArgs e)
		{
			Bath panel = new Bath(access);
			panel.ShowDialog();
		}

		private void btnInterface_Click(object sender, System.EventArgs e)
		{
			ValvivelInterface panel = new ValvivelInterface(outlets);
			panel.ShowDialog();
		}

		private void btnDisinfection_Click(object sender, System.EventArgs e)
		{
			// The logged-in ID is passed on; the tests find it in the disinfection run log and in
			// the service record.
			Disinfection panel = new Disinfection(userID);
			panel.ShowDialog();
		}

		private void btnEngineer_Click(object sender, System.EventArgs e)
		{
			frmEngineer panel = new frmEngineer(userID);
			panel.ShowDialog();
		}
	}
}
