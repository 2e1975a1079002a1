/*
 * Checks the engineer screens against the valve: which menu buttons show for a valve's data,
 * calibration and service writes that need confirmation, the permanent data and usage counters,
 * fault display, and commissioning. Several tests stop the valve before a write, to show that a
 * failed write leaves the shared copy at its last written value.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IRDABeamer;
using Xunit;

namespace IRDABeamer.Tests
{
	public class EngineerTests : ValveFixture
	{
		[Fact]
		public void TheMenuOffersUsageAndDisinfectionSetupOnlyWhereTheValveHasThem()
		{
			ReadValve("7", "4321");
			frmEngineer menu = new frmEngineer(7);
			// Shown first, since Visible reads false on a form that is not displayed.
			menu.Show();
			Assert.True(Get<Button>(menu, "btnUsage").Visible);
			Assert.True(Get<Button>(menu, "btnDisinfectConfig").Visible);
			StartValve("54 00 01 00 02 00 01");
			ReadValve("7", "4321");
			menu = new frmEngineer(7);
			menu.Show();
			Assert.False(Get<Button>(menu, "btnUsage").Visible);
			Assert.False(Get<Button>(menu, "btnDisinfectConfig").Visible);
			// The service button shows for both valves.
			Assert.True(Get<Button>(menu, "btnService").Visible);
		}

		[Fact]
		public void TheCalibrationNumberIsReadAndWrittenOnlyAfterConfirmation()
		{
			ReadValve("7", "4321");
			Algorithm screen = new Algorithm();
			NumericUpDown number = Get<NumericUpDown>(screen, "nmrSlotStart");
			Assert.Equal(42, number.Value);
			number.Value = 77;
			Func<string> said = Answer(DialogResult.Cancel);
			Click(screen, "btnWrite");
			Assert.Equal("Write calibration number 77 to the valve?", said());
			// Cancelling leaves the valve's calibration at 42.
			Assert.Equal(42, Fetch(0x00, Utility.VALVE_CAL_READ)[0]);
			said = Answer(DialogResult.OK);
			Click(screen, "btnWrite");
			said();
			Assert.Equal(77, Fetch(0x00, Utility.VALVE_CAL_READ)[0]);
			StartValve("15 2B");
			Click(screen, "btnRead");
			// 0x2B is 43.
			Assert.Equal(43, number.Value);
			// a number the valve never got is not kept as its number
			valve.Stop();
			said = Answer(DialogResult.OK);
			Click(screen, "btnWrite");
			said();
			Assert.Equal("Failed", Get<TextBox>(screen, "txtSending").Text);
			// The write of 43 fails, and a new screen still shows 77, the last number the valve
			// took.
			Assert.Equal(77, Get<NumericUpDown>(new Algorithm(), "nmrSlotStart").Value);
		}

		[Fact]
		public void ValveInformationShowsThePermanentData()
		{
			ReadValve("7", "4321");
			ValveData screen = new ValveData();
			screen.Show();
			Assert.Equal("258001", Get<TextBox>(screen, "txtSerialNo").Text);
			Assert.Equal(new DateTime(2024, 1, 10, 8, 15, 0), Get<DateTime>(screen, "date"));
			Assert.StartsWith("01/10/2024", Get<TextBox>(screen, "txtDateTime").Text);
			Assert.Equal("7", Get<TextBox>(screen, "txtFirmwareType").Text);
			Assert.Equal("3", Get<TextBox>(screen, "txtVersion").Text);
			Assert.Equal("43605", Get<TextBox>(screen, "txtInterfaceVersion").Text);
		}

		[Fact]
		public void ServiceDataShowsTheLastServiceAndWritesANewOne()
		{
			ReadValve("7", "4321");
			frmEngineer menu = new frmEngineer(7);
			Form seen = Open(menu, "btnService");
			Assert.Equal("06/02/2025 at 14:30\r\nID 1001", Get<Label>(seen, "lblServicedOn").Text);
			Assert.Equal("Valve OK", Get<Label>(seen, "lblOK").Text);
			// Opened while the valve still answers, so that its write is the one that fails.
			frmServiceData screen = new frmServiceData(7, 1);
			// a date the valve never got is not shown as its last service
			valve.Stop();
			Func<string> said = Answer(DialogResult.OK);
			Click(screen, "btnServiceDate");
			said();
			Assert.Equal("06/02/2025 at 14:30\r\nID 1001", Get<Label>(new frmServiceData(7, 1), "lblServicedOn").Text);
			StartValve();
			said = Answer(DialogResult.OK);
			Click(screen, "btnServiceDate");
			Assert.StartsWith("Set the service date to", said());
			// The date shown comes from the handheld's own clock, and the ID is the logged-in
			// user.
			Assert.StartsWith(DateTime.Now.ToShortDateString() + " at ", Get<Label>(screen, "lblServicedOn").Text);
			Assert.EndsWith("ID 7", Get<Label>(screen, "lblServicedOn").Text);
			// The service ID is stored big-endian: user 7 is 0x00, 0x07.
			Assert.Equal(new byte[] { 0x00, 0x07 }, new ArraySegment<byte>(Fetch(Utility.SERVICE, Utility.SERVICE_ID_READ), 0, 2));
			Assert.Equal(Utility.compactTime()[1], Fetch(Utility.SERVICE, Utility.SERVICE_DATE_READ)[1]);
		}

		[Fact]
		public void AValveWithAFaultShowsItsCodeAndReason()
		{
			StartValve("16 80 32");
			ReadValve("7", "4321");
			frmEngineer menu = new frmEngineer(7);
			Form seen = Open(menu, "btnService");
			Assert.Equal("50", Get<TextBox>(seen, "txtError").Text);
			Assert.Equal("Hot supply too cool", Get<Label>(seen, "lblErrorReason").Text);
		}

		[Fact]
		public void CommissioningWritesTheLocationAndDate()
		{
			Form1 main = ReadValve("7", "4321");
			frmCommission screen = new frmCommission();
			Assert.Equal("Commissioned on 03/15/2025 at 09:00", Get<Label>(screen, "lblCommissioned").Text);
			Assert.Equal("Ward 3", Get<TextBox>(screen, "txtLocation").Text);
			Get<TextBox>(screen, "txtLocation").Text = "Ward 12";
			Func<string> said = Answer(DialogResult.OK);
			Click(screen, "btnCommissioned");
			Assert.StartsWith("Commission the valve on", said());
			// Commissioning updates strLocation at once; the later re-read retitles the main form
			// from the valve itself.
			Assert.Equal("Ward 12", Form1.strLocation);
			Assert.StartsWith("Commissioned on " + DateTime.Now.ToShortDateString(), Get<Label>(screen, "lblCommissioned").Text);
			Click(main, "btnRead");
			Assert.Equal("Ward 12", main.Text);
			Assert.Equal(Utility.compactTime()[1], Form1.commissionDate[1]);
			// a location the valve never got is not kept as its location
			screen = new frmCommission();
			Get<TextBox>(screen, "txtLocation").Text = "Ward 4";
			valve.Stop();
			said = Answer(DialogResult.OK);
			Click(screen, "btnCommissioned");
			said();
			// After the failed write, a fresh screen still shows the location last written.
			Assert.Equal("Ward 12", Get<TextBox>(new frmCommission(), "txtLocation").Text);
		}

		[Fact]
		public void UsageShowsTheValvesCounters()
		{
			ReadValve("7", "4321");
			ValveUsage screen = new ValveUsage();
			Assert.Equal("12786", Get<TextBox>(screen, "txtValveOn").Text);
			Assert.Equal("65766", Get<TextBox>(screen, "txtMinutesOn").Text);
			Assert.Equal("1234567", Get<TextBox>(screen, "txtStepPulses").Text);
			Assert.Equal("2", Get<TextBox>(screen, "txtDayDisinfected").Text);
			Assert.Equal("2", Get<TextBox>(screen, "txtHoursDisinfect").Text);
			Assert.Equal("5", Get<TextBox>(screen, "txtHoursUsed").Text);
		}
	}
}
