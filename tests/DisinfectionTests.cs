/*
 * Drives the Disinfection screen against the valve: arming, triggering inside the green window,
 * reading the run log into frmDisinfectLog and saving it as a report, clearing the log, and
 * writing the disinfection configuration. The shared Run helper leaves a triggered run logged for
 * the given user.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using IRDABeamer;
using Xunit;

namespace IRDABeamer.Tests
{
	public class DisinfectionTests : ValveFixture
	{
		// Arms, lets the arming countdown reach the green window, and triggers.
		private static Disinfection Run(int user)
		{
			Disinfection screen = new Disinfection(user);
			Click(screen, "btnArm");
			Assert.True(Get<Timer>(screen, "timer1").Enabled);
			// The private tick handler is invoked directly, one call per second of countdown, so
			// the test need not wait for the timer.
			MethodInfo tick = typeof(Disinfection).GetMethod("timer1_Tick", BindingFlags.NonPublic | BindingFlags.Instance);
			for (int second = 0; second < 3; second++)
				tick.Invoke(screen, new object[] { null, EventArgs.Empty });
			Assert.Equal(System.Drawing.Color.Green, Get<TextBox>(screen, "txtLight").BackColor);
			Click(screen, "btnTrigger");
			return screen;
		}

		// Saves a log through its Save menu, as the report file named.
		private static void Save(frmDisinfectLog log, string report)
		{
			// Inside the save window, the location text starting with "Ward 3" is replaced by the
			// report path before its Save button is clicked.
			Answer(DialogResult.OK, delegate(Form save)
			{
				foreach (Control c in save.Controls)
				{
					if (c is ComboBox && c.Text.StartsWith("Ward 3"))
						c.Text = report;
				}
				foreach (Control c in save.Controls)
				{
					if (c is Button && c.Text == "Save")
						((Button)c).PerformClick();
				}
			});
			Get<MenuItem>(log, "mnuSave").PerformClick();
		}

		[Fact]
		public void ArmingThenTriggeringInTheGreenWindowStartsARun()
		{
			ReadValve("7", "4321");
			Disinfection screen = Run(7);
			Assert.Equal(System.Drawing.Color.Red, Get<TextBox>(screen, "txtLight").BackColor);
			Assert.Equal("9", Get<TextBox>(screen, "txtTimer").Text);
			byte[] log = Fetch(Utility.DISINFECTOR, Utility.DISINFECTION_DATE_READ);
			// The log starts with the six bytes the trigger frame carried from index 3: the time
			// stamp, then the user ID. Bytes 4 and 5 are therefore 0x00, 0x07 for user 7.
			Assert.Equal(Utility.compactTime()[0], log[0]);
			Assert.Equal(new byte[] { 0x00, 0x07 }, new ArraySegment<byte>(log, 4, 2));
		}

		[Fact]
		public void AValveWithoutDisinfectionIsNotArmed()
		{
			StartValve("0B 21 00 02 D0 00 1E 01 B3 05 69 57 00");
			ReadValve("7", "4321");
			Disinfection screen = new Disinfection(7);
			Func<string> said = Answer(DialogResult.OK);
			Click(screen, "btnArm");
			Assert.Equal("Disinfection is not enabled.", said());
			Assert.False(Get<Timer>(screen, "timer1").Enabled);
		}

		[Fact]
		public void TheLogShowsTheRunScrollsAndIsSavedAsAReport()
		{
			// 20 minutes at the minimum temperature: 4 warm-up samples and 40 more
			StartValve("18 80 01 3C 3C 1E 02 2A F8 FA");
			// The configuration's time 0x2AF8 = 11000; 11000 / 1.1 = 10000, divided by 2 × 0xFA =
			// 500, gives the 20 minutes. The warm-up is 2 × 2 = 4 samples.
			ReadValve("7", "4321");
			Disinfection screen = Run(7);
			string report = Path.Combine(folder, "report.txt");
			frmDisinfectLog seen = null;
			Func<string> said = Answer(DialogResult.Cancel, delegate(Form window)
			{
				seen = (frmDisinfectLog)window;
				HScrollBar scroll = Get<HScrollBar>(seen, "hsbGraph");
				// the last position shows the last 30 samples
				Assert.Equal(44 - 30, scroll.Maximum - scroll.LargeChange + 1);
				scroll.Value = 14;
				Save(seen, report);
			});
			Click(screen, "btnLog");
			Assert.Equal("Ward 3", said());
			Assert.Equal(DateTime.Now.ToShortDateString(), Get<string>(seen, "strDate"));
			Assert.Equal("Disinfection passed", Get<Label>(seen, "lblFail").Text);
			string[] lines = File.ReadAllLines(report);
			Assert.Equal("Serial No.: 258001", lines[0]);
			Assert.Equal("Location: Ward 3", lines[1]);
			Assert.Equal("Disinfection passed", lines[3]);
			Assert.Equal("Time(s)\tTemp.(C)", lines[4]);
			Assert.Equal(5 + 44, lines.Length);
			Assert.Equal("1290\t61", lines[48]);
		}

		[Fact]
		public void ARunThatMissesTheTargetFails()
		{
			// 20 C: the samples stay under 25 C, the graph's floor
			StartValve("18 80 01 14 14 14 02 15 7C FA");
			ReadValve("7", "4321");
			// Only the handheld's copy of byte 2 is raised to 65; the valve runs with 20, and the
			// log is judged failed.
			Form1.disinfectionConfig[2] = 65;
			Run(7);
			frmDisinfectLog log = new frmDisinfectLog(Fetch(Utility.DISINFECTOR, Utility.DISINFECTION_DATE_READ), 258001);
			Assert.Equal("Disinfection failed", Get<Label>(log, "lblFail").Text);
			// drawn, then saved: the report keeps the first sample, raw 48, as measured
			log.Show();
			log.Refresh();
			string report = Path.Combine(folder, "report.txt");
			Save(log, report);
			// The first warm-up sample is 50 + (40 − 50) × 1 / 4 = 50 − 2 = 48, since integer
			// division truncates toward zero. The report halves it to 24.
			Assert.Equal("0\t24", File.ReadAllLines(report)[5]);
		}

		[Fact]
		public void AClearedLogCannotBeRead()
		{
			ReadValve("7", "4321");
			Disinfection screen = Run(7);
			Click(screen, "btnClear");
			Assert.Equal("OK", Get<TextBox>(screen, "txtSending").Text);
			Func<string> said = Answer(DialogResult.Cancel);
			Click(screen, "btnLog");
			// After clearing, the log read fails and no window opens, so said() returns null.
			Assert.Equal("Failed", Get<TextBox>(screen, "txtSending").Text);
			Assert.Null(said());
		}

		[Fact]
		public void AnExponentialProfileIsWrittenAndReadBack()
		{
			ReadValve("7", "4321");
			DisinfectionConfig screen = new DisinfectionConfig();
			Assert.Equal(60, Get<NumericUpDown>(screen, "nmrLowerTemp").Value);
			Assert.Equal(10, Get<NumericUpDown>(screen, "nmrLowerTime").Value);
			Get<ComboBox>(screen, "cboType").SelectedIndex = 1;
			Get<NumericUpDown>(screen, "nmrUpperTemp").Value = 85;
			// the span from the lower temperature is at most 20
			Assert.Equal(80, Get<NumericUpDown>(screen, "nmrUpperTemp").Value);
			Click(screen, "btnWrite");
			Assert.Equal("OK", Get<TextBox>(screen, "txtSending").Text);
			byte[] written = Fetch(0x00, Utility.DISINFECTION_CONFIG_READ);
			Assert.Equal(0x81, written[0]);
			Assert.Equal(21, written[1]);
			Assert.Equal(80, written[3]);
			// A successful write also updates the shared copy that the other screens read.
			Assert.Equal(written[3], Form1.disinfectionConfig[3]);
			// reduced flow is written too; the profile stays exponential on screen
			Get<NumericUpDown>(screen, "nmrLowerTemp").Value = 70;
			Assert.Equal(80, Get<NumericUpDown>(screen, "nmrUpperTemp").Value);
			Get<ComboBox>(screen, "cboType").SelectedIndex = 0;
			Click(screen, "btnRead");
			// Reading restores the exponential type from the valve, undoing the unsaved change to
			// the list.
			Assert.Equal(1, Get<ComboBox>(screen, "cboType").SelectedIndex);
			Assert.Equal(10, Get<NumericUpDown>(screen, "nmrLowerTime").Value);
			// read while the screen shows exponential, with a lower temperature above the new upper
			Get<NumericUpDown>(screen, "nmrLowerTemp").Value = 70;
			// Lower 0x3C = 60 and upper 0x41 = 65. The read must set both, even though the
			// screen's lower 70 is above the new upper.
			StartValve("18 81 06 3C 41 14 02 15 7C FA C8");
			Click(screen, "btnRead");
			Assert.Equal(60, Get<NumericUpDown>(screen, "nmrLowerTemp").Value);
			Assert.Equal(65, Get<NumericUpDown>(screen, "nmrUpperTemp").Value);
		}
	}
}
