/*
 * Loads a password file, shows its admin and engineer values in two numeric text boxes, and writes
 * edited values back. The constructor cuts the admin value from offset 6 to the first newline and
 * the engineer value from offset 16 to the next one, keeping the rest in engbuffer. OK puts the
 * edited text back at those offsets and overwrites the file.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.IO;
using System.Reflection;
using Microsoft.WindowsCE.Forms;
using System.Net.Sockets;
using System.Net.IrDA;


namespace IRDABeamer
{
	public class frmPasswords : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtAdmin;
		private System.Windows.Forms.TextBox txtEngineer;
		private System.Windows.Forms.Label lblAdmin;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblEngineer;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
        private System.Windows.Forms.MainMenu mainMenu1;
        private int adminPWord;
        private int enginePWord;
        private string buffer;
        private string newbuffer;
        private string engbuffer;

		public frmPasswords()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		    ResourceManager rm = new ResourceManager("IrDABeamer.WinFormStrings", Assembly.GetExecutingAssembly());
			
			lblAdmin.Text = rm.GetString("strAdministrate"); 
			lblEngineer.Text = rm.GetString("strSpanner");
			btnCancel.Text = rm.GetString("strCancel");

			StreamReader pwFile = File.OpenText(Utility.strPWordFile);
			this.buffer = pwFile.ReadToEnd();
			pwFile.Close();
			int p = buffer.IndexOf ('\n');
			// The admin value runs from offset 6 to the first newline; with that newline at index
			// 11 it is characters 6 to 10, and removing them leaves the newline at index 6.
			string adp = buffer.Substring (6,p-6);
			newbuffer = buffer.Remove (6,p-6);
			// Searching from 8 skips that first newline, so p marks the end of the second line,
			// whose value starts at offset 16.
			p = newbuffer.IndexOf ('\n', 8);
			string enp = newbuffer.Substring (16,p-16);
			engbuffer = newbuffer.Remove (16,p-16);
			txtAdmin.Text = adp;
			txtEngineer.Text = enp;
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
            this.txtAdmin = new System.Windows.Forms.TextBox();
            this.txtEngineer = new System.Windows.Forms.TextBox();
            this.lblAdmin = new System.Windows.Forms.Label();
            this.lblEngineer = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            // 
            // txtAdmin
            // 
            this.txtAdmin.Location = new System.Drawing.Point(112, 16);
            this.txtAdmin.MaxLength = 5;
            this.txtAdmin.Size = new System.Drawing.Size(48, 20);
            this.txtAdmin.Text = "";
            this.txtAdmin.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtUserID_KeyPress);
            // 
            // txtEngineer
            // 
            this.txtEngineer.Location = new System.Drawing.Point(112, 48);
            this.txtEngineer.MaxLength = 5;
            this.txtEngineer.Size = new System.Drawing.Size(48, 20);
            this.txtEngineer.Text = "";
            this.txtEngineer.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtUserID_KeyPress);
            // 
            // lblAdmin
            // 
            this.lblAdmin.Location = new System.Drawing.Point(32, 16);
            this.lblAdmin.Size = new System.Drawing.Size(72, 16);
            this.lblAdmin.Text = "Admin.";
            this.lblAdmin.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblEngineer
            // 
            this.lblEngineer.Location = new System.Drawing.Point(40, 48);
            this.lblEngineer.Size = new System.Drawing.Size(64, 16);
            this.lblEngineer.Text = "Engineer";
            this.lblEngineer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(32, 80);
            this.btnOK.Size = new System.Drawing.Size(48, 24);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(112, 80);
            this.btnCancel.Size = new System.Drawing.Size(72, 24);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmPasswords
            // 
            this.ClientSize = new System.Drawing.Size(194, 112);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblEngineer);
            this.Controls.Add(this.lblAdmin);
            this.Controls.Add(this.txtEngineer);
            this.Controls.Add(this.txtAdmin);
            this.Menu = this.mainMenu1;
            this.Text = "Passwords";

        }
		#endregion
		
		private void txtUserID_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			Utility.textBoxNumerals (e);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Engineer text goes back first because offset 16 was measured with the admin value
			// removed; inserting admin at 6 afterwards shifts it into place.
			newbuffer = engbuffer.Insert (16,this.txtEngineer.Text);
			buffer = newbuffer.Insert (6,this.txtAdmin.Text);
			StreamWriter pwFile = File.CreateText(Utility.strPWordFile);
			pwFile.Write(buffer);
			pwFile.Flush();
			pwFile.Close();
			// Setting DialogResult closes the form when it is shown modally.
			DialogResult = DialogResult.OK;
		}

        public int getAdminPWord()
        {
            return this.adminPWord;
        }

        public int getEnginePWord()
        {
            return this.enginePWord;
        }

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
	}
}
