/*
 * Keeps a list of user entries, each a name padded to a fixed width followed by a numeric ID, and
 * stores them in the password file after its first two lines. Load fills the list from the file.
 * Selecting an entry copies it into the text boxes and marks the next Enter as an edit through
 * selectionIndex and edit_flag. Enter puts the entry back into the list and rewrites the whole
 * file, keeping its first two lines unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Resources;
using Microsoft.Win32;
using System.Reflection;
namespace IRDABeamer
{
	public class frmAdmin : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.TextBox txtUserID;
		private System.Windows.Forms.Button btnEnter;
		private System.Windows.Forms.Button btnPassword;
		private System.Windows.Forms.Label lblAdmin;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblID;
		private System.Windows.Forms.ListBox listBox1;
		/// <summary>
		/// Position of the last selected entry. Enter removes the entry here when editing and
		/// inserts the new entry here in every case, so it is 0 until an entry is selected.
		/// </summary>
		private int selectionIndex;
		private bool edit_flag=false;
		/// <summary>
		/// Width the name is padded to, so that every ID starts in the same column.
		/// </summary>
		private const int PAD_CHARS=30;
		public frmAdmin()
		{
			//
			// Required for WinForm Designer support
			//
			InitializeComponent();
			ResourceManager rm=new ResourceManager("IrDABeamer.WinFormStrings",Assembly.GetExecutingAssembly());
			lblAdmin.Text=rm.GetString("strAdmin");
			lblName.Text=rm.GetString("strName");
			btnPassword.Text=rm.GetString("strPWord");
			btnEnter.Text=rm.GetString("strEnter");
			this.Text=Form1.strLocation;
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
			this.txtName = new System.Windows.Forms.TextBox();
			this.txtUserID = new System.Windows.Forms.TextBox();
			this.btnEnter = new System.Windows.Forms.Button();
			this.btnPassword = new System.Windows.Forms.Button();
			this.lblAdmin = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.lblName = new System.Windows.Forms.Label();
			this.lblID = new System.Windows.Forms.Label();
			this.listBox1 = new System.Windows.Forms.ListBox();
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(16, 44);
			this.txtName.MaxLength = 15;
			this.txtName.Size = new System.Drawing.Size(112, 20);
			this.txtName.Text = "";
			// 
			// txtUserID
			// 
			this.txtUserID.Location = new System.Drawing.Point(152, 44);
			this.txtUserID.MaxLength = 4;
			this.txtUserID.Size = new System.Drawing.Size(40, 20);
			this.txtUserID.Text = "";
			this.txtUserID.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtUserID_KeyPress);
			// 
			// btnEnter
			// 
			this.btnEnter.Location = new System.Drawing.Point(144, 160);
			this.btnEnter.Click += new System.EventHandler(this.btnEnter_Click);
			// 
			// btnPassword
			// 
			this.btnPassword.Location = new System.Drawing.Point(16, 160);
			this.btnPassword.Size = new System.Drawing.Size(112, 24);
			this.btnPassword.Click += new System.EventHandler(this.btnPassword_Click);
			// 
			// lblAdmin
			// 
			this.lblAdmin.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.lblAdmin.Location = new System.Drawing.Point(8, 0);
			this.lblAdmin.Size = new System.Drawing.Size(216, 20);
			this.lblAdmin.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(48, 24);
			this.lblName.Size = new System.Drawing.Size(48, 20);
			// 
			// lblID
			// 
			this.lblID.Location = new System.Drawing.Point(160, 24);
			this.lblID.Size = new System.Drawing.Size(32, 20);
			this.lblID.Text = "ID";
			// 
			// listBox1
			// 
			this.listBox1.Location = new System.Drawing.Point(16, 72);
			this.listBox1.Size = new System.Drawing.Size(200, 80);
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			// 
			// frmAdmin
			// 
			this.ClientSize = new System.Drawing.Size(234, 288);
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.lblID);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.lblAdmin);
			this.Controls.Add(this.btnPassword);
			this.Controls.Add(this.btnEnter);
			this.Controls.Add(this.txtUserID);
			this.Controls.Add(this.txtName);
			this.Menu = this.mainMenu1;
			this.Text = "frmAdmin";
			this.Load += new System.EventHandler(this.frmAdmin_Load);
		}
		#endregion

		private void frmAdmin_Load(object sender, System.EventArgs e)
		{
			if(File.Exists(Utility.strPWordFile))
			{
				StreamReader sr=File.OpenText(Utility.strPWordFile);
				// Skips the first two lines, which btnEnter_Click reads back as adminPWord and
				// techPWord; only the lines after them are list entries.
				sr.ReadLine();
				sr.ReadLine();
				string s;
				while((s=sr.ReadLine())!=null)
				{
					listBox1.Items.Add(s);
				}
				sr.Close();
			}
			txtName.Focus();
	}

		private void btnPassword_Click(object sender, System.EventArgs e)
		{
			frmPasswords pWord=new frmPasswords();
			pWord.ShowDialog();
		}

		private void btnEnter_Click(object sender, System.EventArgs e)
		{
			// Both a name and an ID are needed; otherwise the list and the file stay unchanged.
			if(txtUserID.Text=="" || txtName.Text=="")
				return;
			if(edit_flag)
			{
				listBox1.SelectedIndex=selectionIndex;				
				listBox1.Items.RemoveAt(selectionIndex);
			}
			string s=txtName.Text;
			int i,j;
			// Pads the name to PAD_CHARS, e.g. "Smith" (5 chars) gets 25 spaces, and ID "1234"
			// then starts at index 30 of a 34-character entry.
			for(i=s.Length,j=0;j<(PAD_CHARS-i);j++)
			{
				s+=" ";
			}
			s+=txtUserID.Text;
			listBox1.Items.Insert(selectionIndex,s);
			// The whole file is rebuilt: the first two lines are read again, the file is deleted,
			// and Append mode on the deleted path starts a new file.
			StreamReader sr=File.OpenText(Utility.strPWordFile);
			string adminPWord=sr.ReadLine();
			string techPWord=sr.ReadLine();
			sr.Close();
			File.Delete(Utility.strPWordFile);
			FileStream fs = new FileStream(Utility.strPWordFile,    FileMode.Append, FileAccess.Write); 
			StreamWriter sw = new StreamWriter(fs); 
			sw.Write(""+adminPWord+'\n');
			sw.Write(""+techPWord+'\n');
			for(int k=0;k<listBox1.Items.Count;k++)
			{
				// Each change of selection runs listBox1_SelectedIndexChanged, which fills the
				// text boxes and sets edit_flag, so the reset below must come after this loop.
				listBox1.SelectedIndex=k;
				s=listBox1.SelectedItem.ToString();
				sw.Write(s+'\r'+'\n');
			}
			sw.Flush();
			sw.Close();
			edit_flag=false;
			txtName.Text="";
			txtUserID.Text="";
			txtName.Focus();
	}

		private void txtUserID_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			Utility.textBoxNumerals(e);
		}

		private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(listBox1.SelectedItem==null)
				return;
			string s=listBox1.SelectedItem.ToString();
			selectionIndex=listBox1.SelectedIndex;
			// For "Smith" padded to 30 and ID "1234", the last space is at index 29, so the ID is
			// read from index 30 and the name from the first 15 characters.
			int index=s.LastIndexOf(" ");
			txtName.Text=s.Substring(0,15).Trim();
			txtUserID.Text=s.Substring(index+1);
			edit_flag=true;
		}
	}
}
