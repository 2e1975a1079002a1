/*
 * Checks the admin screens through the password file that Form1 logs in with. The file holds two
 * password lines, then one row per user: the name padded to 30 characters, then the ID. One test
 * adds and edits users; the other changes the engineer password and logs in with the old and the
 * new one.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IRDABeamer;
using Xunit;

namespace IRDABeamer.Tests
{
	public class AdminTests : ValveFixture
	{
		[Fact]
		public void TheAdminAddsAndEditsUsers()
		{
			frmAdmin screen = new frmAdmin();
			screen.Show();
			Get<TextBox>(screen, "txtName").Text = "Ann";
			Get<TextBox>(screen, "txtUserID").Text = "12";
			Click(screen, "btnEnter");
			Get<TextBox>(screen, "txtName").Text = "Bob";
			Get<TextBox>(screen, "txtUserID").Text = "34";
			Click(screen, "btnEnter");
			// a new user goes in at the row selected last
			Get<ListBox>(screen, "listBox1").SelectedIndex = 0;
			Assert.Equal("Bob", Get<TextBox>(screen, "txtName").Text);
			// With Bob's row selected, Enter changes that row's ID rather than adding a third
			// user.
			Get<TextBox>(screen, "txtUserID").Text = "56";
			Click(screen, "btnEnter");
			string[] lines = File.ReadAllLines(Utility.strPWordFile);
			Assert.Equal(new string[] { "Admin:1234", "Engineer:4321", "Bob".PadRight(30) + "56", "Ann".PadRight(30) + "12" }, lines);
		}

		[Fact]
		public void ANewEngineerPasswordIsTheOneThatLogsIn()
		{
			File.AppendAllText(Utility.strPWordFile, "Ann".PadRight(30) + "12\r\n");
			frmPasswords screen = new frmPasswords();
			Assert.Equal("1234", Get<TextBox>(screen, "txtAdmin").Text);
			Assert.Equal("4321", Get<TextBox>(screen, "txtEngineer").Text);
			Get<TextBox>(screen, "txtEngineer").Text = "555";
			Click(screen, "btnOK");
			Assert.Equal(new string[] { "Admin:1234", "Engineer:555", "Ann".PadRight(30) + "12" }, File.ReadAllLines(Utility.strPWordFile));
			Form1 main = new Form1();
			Get<TextBox>(main, "txtUserID").Text = "12";
			Get<TextBox>(main, "txtPassword").Text = "4321";
			Click(main, "btnEnter");
			// The old engineer password now counts as a wrong password, so reading stays disabled.
			Assert.False(Get<Button>(main, "btnRead").Enabled);
			Get<TextBox>(main, "txtPassword").Text = "555";
			Click(main, "btnEnter");
			Click(main, "btnRead");
			// Visible reads false until the form is shown, so Show comes before the assertion.
			main.Show();
			Assert.True(Get<Button>(main, "btnEngineer").Visible);
		}
	}
}
