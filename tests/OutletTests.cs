/*
 * Checks the valve, shower, bath and interface screens after a full read by ReadValve. Each screen
 * starts from Form1's shared blocks, writes its block back to the valve, and reads it again on
 * request. The written bytes are checked by fetching the block afresh through Fetch. The shared
 * arrays are checked to change only when the valve takes a write. The spinners also keep their
 * limits: setpoints three degrees apart and flow times of at least five seconds.
 */
using System;
using System.Windows.Forms;
using IRDABeamer;
using Xunit;

namespace IRDABeamer.Tests
{
	public class OutletTests : ValveFixture
	{
		[Fact]
		public void ValveSettingsAreReadAndWritten()
		{
			ReadValve("7", "4321");
			Valve screen = new Valve();
			Assert.Equal(30, Get<NumericUpDown>(screen, "nmrFlushDuration").Value);
			Get<NumericUpDown>(screen, "nmrFlushDuration").Value = 45;
			Get<CheckBox>(screen, "chkDutyFlush").Checked = false;
			Click(screen, "btnWrite");
			byte[] written = Fetch(Utility.VALVE_CONFIG, Utility.VALVE_CONFIG_READ);
			// Byte 5 holds the flush duration; byte 0 goes from 0x61, as the read left it, to 0x41
			// with duty flush unchecked.
			Assert.Equal(45, written[5]);
			Assert.Equal(0x41, written[0]);
			Assert.Equal((byte)'W', written[10]);
			// A write the valve took is copied into the shared block as well, so screens opened
			// later start from it.
			Assert.Equal(0x41, Form1.volatileValveData[0]);
			StartValve("0B 61 00 00 F0 00 0A 01 B3 05 69 57 00");
			Click(screen, "btnRead");
			Assert.Equal(10, Get<NumericUpDown>(screen, "nmrFlushDuration").Value);
			Assert.Equal(4, Get<NumericUpDown>(screen, "nmrFlushWait").Value);
			Assert.True(Get<CheckBox>(screen, "chkDutyFlush").Checked);
		}

		[Fact]
		public void ClosingTheValveScreenWithChangesOffersToWriteThem()
		{
			ReadValve("7", "4321");
			Valve screen = new Valve();
			screen.Show();
			Get<NumericUpDown>(screen, "nmrFlushDuration").Value = 50;
			Func<string> said = Answer(DialogResult.Yes);
			// Answer must be armed before Close, because the save question is modal and blocks
			// until the timer answers it.
			screen.Close();
			Assert.Equal("Save the changes to the valve?", said());
			Assert.Equal(50, Fetch(Utility.VALVE_CONFIG, Utility.VALVE_CONFIG_READ)[5]);
			// Saving on close leaves the screen open; the second Close finds nothing unsaved and
			// closes without asking.
			Assert.True(screen.Visible);
			screen.Close();
			Assert.False(screen.Visible);
		}

		[Fact]
		public void ShowerSetpointsKeepThreeDegreesApartAndAreWritten()
		{
			ReadValve("7", "4321");
			// A first argument of 2 leaves the engineer-only boxes enabled, as the next test
			// shows.
			Shower screen = new Shower(2, "Shower");
			NumericUpDown max = Get<NumericUpDown>(screen, "nmrMax");
			NumericUpDown min = Get<NumericUpDown>(screen, "nmrMin");
			NumericUpDown def = Get<NumericUpDown>(screen, "nmrDefault");
			Assert.Equal(42, max.Value);
			Assert.Equal(35, min.Value);
			Assert.Equal(38, def.Value);
			min.Value = 41;
			// Min can rise only to max minus 3: 42 - 3 = 39.
			Assert.Equal(39, min.Value);
			Assert.InRange(def.Value, min.Value, max.Value);
			max.Value = 40;
			// Max can fall only to min plus 3, 39 + 3 = 42, so 40 is refused.
			Assert.Equal(42, max.Value);
			Get<CheckBox>(screen, "chkFullCold").Checked = true;
			Click(screen, "btnWrite");
			byte[] written = Fetch(Utility.SHOWER_CONFIG, Utility.SHOWER_READ);
			// 39 C is raw 39*25-615 = 360
			Assert.Equal(new byte[] { 0x01, 0x68 }, new ArraySegment<byte>(written, 7, 2));
			Assert.Equal(0x01, written[11]);
			Assert.Equal(0x01, Form1.shower[11]);
			// a setting changed on screen and not taken by the valve, then Read: the screen shows
			// what the valve holds, and the shared data keeps what it took
			min.Value = 38;
			valve.Stop();
			Click(screen, "btnWrite");
			// The failed write leaves 0x68, the low byte of the 360 stored for 39 C, in the shared
			// block.
			Assert.Equal(0x68, Form1.shower[8]);
			StartValve("0C 02 01 1F 01 03 01 81 01 04 01 4F 00");
			Click(screen, "btnRead");
			Assert.Equal(40, max.Value);
			Assert.Equal(35, min.Value);
			Assert.Equal(38, def.Value);
			// a setpoint beyond the spinner's range, 55 C, leaves the spinner as it was
			StartValve("0C 02 01 1F 01 03 02 F8 01 04 01 4F 00");
			Click(screen, "btnRead");
			Assert.Equal("OK", Get<TextBox>(screen, "txtSending").Text);
			Assert.Equal(40, max.Value);
		}

		[Fact]
		public void OnlyTheEngineerMayChangeDisinfectionAndDutyFlushOnAnOutlet()
		{
			// An empty password logs in without engineer rights; the screen's first argument, 1 or
			// 2, decides whether those boxes can be changed.
			ReadValve("7", "");
			Assert.False(Get<CheckBox>(new Shower(1, "Shower"), "chkDisinfect").Enabled);
			Assert.False(Get<CheckBox>(new Bath(1), "chkDutyFlush").Enabled);
			Assert.True(Get<CheckBox>(new Shower(2, "Shower"), "chkDisinfect").Enabled);
			Assert.True(Get<CheckBox>(new Bath(2), "chkDutyFlush").Enabled);
		}

		[Fact]
		public void BathSettingsAreReadAndWritten()
		{
			ReadValve("7", "4321");
			Bath screen = new Bath(2);
			Assert.Equal(45, Get<NumericUpDown>(screen, "nmrMax").Value);
			Assert.True(Get<CheckBox>(screen, "chkFullCold").Checked);
			Get<NumericUpDown>(screen, "nmrDefault").Value = 44;
			Get<CheckBox>(screen, "chkFullCold").Checked = false;
			Click(screen, "btnWrite");
			byte[] written = Fetch(Utility.BATH_CONFIG, Utility.BATH_READ);
			// 44 C is raw 44*25-615 = 485
			Assert.Equal(new byte[] { 0x01, 0xE5 }, new ArraySegment<byte>(written, 6, 2));
			// Byte 12 is the full-cold flag, now cleared, and a fresh Bath screen picks that up
			// from the shared block.
			Assert.Equal(0x00, written[12]);
			Assert.False(Get<CheckBox>(new Bath(2), "chkFullCold").Checked);
			// a write the valve does not take leaves the shared data as the valve holds it
			valve.Stop();
			Get<CheckBox>(screen, "chkFullCold").Checked = true;
			Click(screen, "btnWrite");
			Assert.Equal(0x00, Form1.bath[12]);
			StartValve("0D 01 01 01 B3 01 04 01 4F 00 00 00 00 01");
			Click(screen, "btnRead");
			Assert.Equal(42, Get<NumericUpDown>(screen, "nmrMax").Value);
			Assert.Equal(38, Get<NumericUpDown>(screen, "nmrDefault").Value);
			Assert.True(Get<CheckBox>(screen, "chkFullCold").Checked);
			// a default beyond max, 50 C, is left out, and the 3-degree rule holds after the read
			StartValve("0D 01 01 01 B3 01 04 02 7B 00 00 00 00 01");
			Click(screen, "btnRead");
			Get<NumericUpDown>(screen, "nmrMax").Value = 36;
			Assert.Equal(38, Get<NumericUpDown>(screen, "nmrMax").Value);
		}

		[Fact]
		public void InterfaceFlowTimesAreReadAndWrittenWithFiveSecondsAtLeast()
		{
			ReadValve("7", "4321");
			ValvivelInterface screen = new ValvivelInterface(0x03);
			Assert.Equal(1, Get<NumericUpDown>(screen, "nmrShowerMins").Value);
			Assert.Equal(30, Get<NumericUpDown>(screen, "nmrShowersecs").Value);
			Assert.Equal(5, Get<NumericUpDown>(screen, "nmrBathMins").Value);
			// Zero minutes would leave a bath time under five seconds, so the seconds spinner
			// rises to 5.
			Get<NumericUpDown>(screen, "nmrBathMins").Value = 0;
			Assert.Equal(5, Get<NumericUpDown>(screen, "nmrBathSecs").Value);
			Get<NumericUpDown>(screen, "nmrShowerMins").Value = 2;
			Click(screen, "btnWrite");
			// Each time is written as a big-endian word of seconds: the shower's 2 min 30 s = 150
			// = 0x0096, and the bath's 5 s = 0x0005.
			Assert.Equal(new byte[] { 0x00, 0x96, 0x00, 0x05 }, new ArraySegment<byte>(Fetch(0x00, Utility.INTERFACE_READ), 0, 4));
			Assert.Equal(0x96, Form1.flowTimes[1]);
			StartValve("17 00 3C 00 3C");
			Click(screen, "btnRead");
			Assert.Equal(1, Get<NumericUpDown>(screen, "nmrBathMins").Value);
		}
	}
}
