/*
 * Drives the main window through its private controls, by reflection, against the valve the
 * fixture serves. It covers logging in from the password file, reading every block into Form1's
 * static fields, and showing only the screen buttons that the login and the valve's blocks allow.
 * Most tests log in and read through ReadValve, so the shared static data is what the other
 * screens later start from.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using IRDABeamer;
using Xunit;

namespace IRDABeamer.Tests
{
	public class MainWindowTests : ValveFixture
	{
		[Fact]
		public void StartOpensTheMainWindowWithThePasswordFileBesideIt()
		{
			bool opened = false;
			// A Windows Forms timer ticks on the UI thread, so its ticks run inside the message
			// loop that runs while Main is invoked, and can find the window once it is shown.
			Timer timer = new Timer();
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form is Form1 && form.Visible)
					{
						timer.Stop();
						opened = true;
						// BeginInvoke defers the close until the tick has returned; once the
						// window is closed, the Main call returns and the asserts below run.
						form.BeginInvoke(new MethodInvoker(form.Close));
					}
				}
			};
			timer.Start();
			typeof(Form1).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			Assert.True(opened);
			// Main points the password file back beside the program, replacing the temporary copy
			// the fixture set.
			Assert.True(File.Exists(Utility.strPWordFile));
			Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sense.spw"), Utility.strPWordFile);
		}

		[Fact]
		public void TheAdminPasswordOpensTheUserList()
		{
			Form1 main = new Form1();
			// No user ID is set; with the admin password the Enter button opens the user list as a
			// dialog, and reading stays locked.
			Get<TextBox>(main, "txtPassword").Text = "1234";
			Form seen = Open(main, "btnEnter");
			Assert.IsType<frmAdmin>(seen);
			Assert.False(Get<Button>(main, "btnRead").Enabled);
		}

		[Fact]
		public void AWrongPasswordOrAnUnknownIDIsRefused()
		{
			// Each password-file line is a field padded to 30 characters followed by the ID, the
			// same layout ReadValve appends.
			File.AppendAllText(Utility.strPWordFile, "Ann".PadRight(30) + "12\r\n");
			Form1 main = new Form1();
			TextBox status = Get<TextBox>(main, "txtSending");
			Get<TextBox>(main, "txtUserID").Text = "12";
			Get<TextBox>(main, "txtPassword").Text = "999";
			Click(main, "btnEnter");
			Assert.Equal("Wrong ID or password", status.Text);
			Assert.False(Get<Button>(main, "btnRead").Enabled);
			Get<TextBox>(main, "txtUserID").Text = "13";
			Click(main, "btnEnter");
			Assert.Equal("Wrong ID or password", status.Text);
			// Only the ID goes back to the first attempt's value; the test expects this attempt to
			// pass where that first one was refused.
			Get<TextBox>(main, "txtUserID").Text = "12";
			Click(main, "btnEnter");
			Assert.Equal("OK", status.Text);
			Assert.True(Get<Button>(main, "btnRead").Enabled);
		}

		[Fact]
		public void ReadingTheValveLoadsEveryBlockAndOffersItsScreens()
		{
			// The engineer password brings every screen button; each assert below checks one value
			// out of a different block the read stored.
			Form1 main = ReadValve("7", "4321");
			Assert.Equal("Ward 3", main.Text);
			Assert.Equal("Ward 3", Form1.strLocation);
			Assert.Equal(0x61, Form1.volatileValveData[0]);
			Assert.Equal(new byte[] { 0x00, 0x03, 0xEF, 0xD1 }, new ArraySegment<byte>(Form1.permanentData, 0, 4));
			Assert.Equal(0x18, Form1.permanentData[4]);
			Assert.Equal(0x05, Form1.permanentData[27]);
			Assert.Equal(7, Form1.valveType);
			Assert.Equal(3, Form1.valveVersion);
			Assert.Equal(43605, Form1.UsagePresent);
			Assert.Equal(0x00, Form1.valvePrimaryData[0]);
			Assert.Equal(42, Form1.calibration);
			Assert.Equal(60, Form1.disinfectionConfig[2]);
			Assert.Equal(37, Form1.disinfectionConfig.Length);
			Assert.Equal(0x0F, Form1.commissionDate[1]);
			Assert.Equal(0x02, Form1.serviceDate[1]);
			Assert.Equal(0xE9, Form1.serviceID[1]);
			Assert.Equal(0xB3, Form1.shower[6]);
			Assert.Equal(0x01, Form1.bath[12]);
			Assert.Equal(0x5A, Form1.flowTimes[1]);
			foreach (string button in new string[] { "btnValve", "btnShower", "btnBath", "btnInterface", "btnDisinfection", "btnEngineer" })
				Assert.True(Get<Button>(main, button).Visible, button);
		}

		[Fact]
		public void WithoutTheEngineerPasswordTheEngineerMenuIsNotOffered()
		{
			Form1 main = ReadValve("7", "");
			Assert.True(Get<Button>(main, "btnValve").Visible);
			Assert.False(Get<Button>(main, "btnEngineer").Visible);
		}

		[Fact]
		public void AValveThatDoesNotAnswerFailsTheReadAndOffersNoScreen()
		{
			Form1 main = ReadValve("7", "4321");
			// The first read succeeded and showed the buttons; a later read with no valve
			// answering hides them again.
			valve.Stop();
			Click(main, "btnRead");
			Assert.Equal("Failed", Get<TextBox>(main, "txtSending").Text);
			Assert.False(Get<Button>(main, "btnValve").Visible);
			Assert.False(Get<Button>(main, "btnEngineer").Visible);
		}

		[Fact]
		public void AValveWithOnlyAShowerOffersNoBathAndCallsTheShowerTheOutlet()
		{
			// A change of only three characters blanks that command's line in the valve data, so
			// the valve has no answer for that block.
			StartValve("0D ");
			Form1 main = ReadValve("7", "4321");
			Assert.False(Get<Button>(main, "btnBath").Visible);
			Form seen = Open(main, "btnShower");
			Assert.Equal("Outlet", Get<Label>(seen, "lblShower").Text);
			seen = Open(main, "btnInterface");
			Assert.Equal("Outlet", Get<Label>(seen, "lblOnTime").Text);
		}
	}
}
