/*
 * Tests Utility's conversions and input checks directly, with no valve or window: temperature
 * words, the compact time stamp, setpoint order and typed keys.
 */
using System;
using System.Globalization;
using System.Threading;
using IRDABeamer;
using Xunit;

namespace IRDABeamer.Tests
{
	public class UtilityTests
	{
		[Fact]
		public void TemperaturesGoToRawWordsAndBack()
		{
			Utility utility = new Utility();
			// In Celsius the raw word is C*25-615: 42*25-615 = 435 = 0x01B3; the other scale is
			// checked both ways as well.
			Assert.Equal(new byte[] { 0x01, 0xB3 }, utility.formatTempFC(42, false));
			Assert.Equal(42, Utility.tempConvertFC(0x01B3, false));
			Assert.Equal(new byte[] { 0x00, 0x7E }, utility.formatTempFC(86, true));
			Assert.Equal(86, Utility.tempConvertFC(0x7E, true));
		}

		[Fact]
		public void ACompactTimeReadsBackToTheMinute()
		{
			DateTime before = DateTime.Now;
			DateTime time = Utility.expandTime(Utility.compactTime(), 0);
			// The compact form keeps no seconds, so the lower bound is one second before the start
			// of the minute the test began in.
			Assert.InRange(time, before.AddSeconds(-before.Second - 1), DateTime.Now);
			// a block never written holds zeros, which make no date
			Assert.Throws<ArgumentOutOfRangeException>(delegate { Utility.expandTime(new byte[4], 0); });
			// a short date with spaces after its separators, "2026. 12. 13."
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("hu-HU");
			try
			{
				Assert.Equal(DateTime.Now.Day, Utility.compactTime()[1]);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void SetpointsMustBeOrderedAndNumbers()
		{
			Utility utility = new Utility();
			// Arguments read as max, min, default: a default equal to max passes, while a default
			// above max, a min above max or a non-number fails.
			Assert.True(utility.checkSetpoints("42", "35", "42"));
			Assert.False(utility.checkSetpoints("42", "35", "43"));
			Assert.False(utility.checkSetpoints("35", "42", "38"));
			Assert.False(utility.checkSetpoints("42", "x", "38"));
		}

		[Fact]
		public void OnlyDigitsBackspaceAndEscapeAreTyped()
		{
			Assert.True(Utility.IsNumeric('0'));
			Assert.True(Utility.IsNumeric('9'));
			// The key codes 8 and 27 are backspace and escape.
			Assert.True(Utility.IsNumeric(8));
			Assert.True(Utility.IsNumeric(27));
			Assert.False(Utility.IsNumeric('a'));
			Assert.False(Utility.IsNumeric('/'));
		}
	}
}
