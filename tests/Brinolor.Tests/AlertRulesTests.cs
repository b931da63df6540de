/*
 * Builds view-model beacons whose readings follow a fixed pattern of in-range, above and below
 * levels, runs the temperature and humidity alert scripts on them, and checks which runs become
 * alerts, with their periods, bounds, extremes, deltas and short descriptions. Beacon feeds
 * settings and history through the same ProcessSetting and ProcessData calls used elsewhere, and
 * AssertRuns holds the expectations both sensors share. The last test checks how
 * GraphGenerator.CenterSeries sets a LinearAxis range from a LineSeries.
 */
using System;
using System.Linq;
using Brinolor.BeaconsLib.Alerts;
using Brinolor.BeaconsLib.Models.ViewModels;
using Brinolor.BeaconsLib.Sensors;
using Brinolor.BeaconsLib.Sensors.HDC1010;
using Brinolor.Scanner.Database;
using Brinolor.Scanner.Models;
using OxyPlot.Axes;
using OxyPlot.Series;
using Xunit;

namespace Brinolor.Tests
{
	// The alert scripts' runs and the graph's axis centring, in-process on the app assembly.
	public class AlertRulesTests
	{
		// One reading a minute, oldest first: in, a 3-reading run above, in, a lone reading below
		// (shorter than the minimum period), 2 above switching straight to 3 below, open at the end.
		const string Levels = "IAAAIBIAABBB";

		static BrinolorBeacon_v0_VM Beacon(SensorBaseVM sensor, byte inRange, byte above, byte below)
		{
			var b = new BrinolorBeacon_v0_VM("AA:BB:CC:DD:EE:FF", new[] { sensor }, null);
			b.ProcessSetting(Convert.FromHexString("000012C0042807003C0A"), 3); // 60 s period
			sensor.ProcessSetting(b, 0, new byte[4]);
			// The data is two zero bytes and the reading count, then one byte per reading: above
			// for each A, below for each B, inRange for each I.
			var data = new byte[] { 0, 0, (byte)Levels.Length }.Concat(Levels.Select(c => c == 'A' ? above : c == 'B' ? below : inRange));
			sensor.ProcessData(b, 0, data.ToArray());
			return b;
		}

		static void AssertRuns(BrinolorBeacon_v0_VM b, Func<AlertVM, string> type, Func<AlertVM, float> min, Func<AlertVM, float> max)
		{
			var minute = TimeSpan.FromMinutes(1);
			var readings = b.Sensors[0].GetReadingsAs<ISensorItem_DateValue>().ToArray();
			var alerts = b.Alerts.ToArray();
			// The lone B at index 5 lasts zero minutes, under MinPeriod, so it makes no alert; the
			// A run at 7 and 8 ends at 8 even though 9 is already below.
			Assert.Equal(new[] { "Over", "Over", "Below" }, alerts.Select(type));
			// Period is End minus Start: readings 1 to 3 span two minutes, 7 to 8 one minute, 9 to
			// 11 two minutes.
			Assert.Equal(new[] { 2 * minute, minute, 2 * minute }, alerts.Select(a => a.Period));
			Assert.Equal(new[] { readings[1].Date, readings[7].Date, readings[9].Date }, alerts.Select(a => a.Start));
			Assert.Equal(new[] { readings[3].Date, readings[8].Date, readings[11].Date }, alerts.Select(a => a.End));
			Assert.Equal(new[] { 3, 2, 3 }, alerts.Select(a => a.Readings.Count()));
			Assert.Equal(readings[1].Value, min(alerts[0]));
			Assert.Equal(readings[11].Value, max(alerts[2]));
		}

		[Fact]
		public void Temperature_runs_above_and_below_at_least_the_minimum_period_alert()
		{
			// 24.06 °C above, 20.31 °C below, 21.88 °C in 21..23
			var b = Beacon(new HDC1010_Temperature(2, null), 133, 140, 128);
			new TemperatureScriptAlert { MinTemperature = 21, MaxTemperature = 23, MinPeriod = TimeSpan.FromMinutes(1) }.Excecute(b);
			AssertRuns(b, a => ((TemperatureScriptAlert.CAlert)a).Type.ToString(),
				a => ((TemperatureScriptAlert.CAlert)a).Min, a => ((TemperatureScriptAlert.CAlert)a).Max);
			// Byte 140 gives 140 · 0.3125 − 19.6875 = 24.0625 °C, and an above alert's Delta is
			// its distance past MaxTemperature, about 1.06.
			Assert.Equal(24.06f - 23, ((TemperatureScriptAlert.CAlert)b.Alerts[0]).Delta, 2);
		}

		[Fact]
		public void Humidity_runs_above_and_below_at_least_the_minimum_period_alert()
		{
			// 40 % above, 29.8 % below, 36.1 % in 35..37
			var b = Beacon(new HDC1010_Humidity(2, null), 92, 102, 76);
			new HumidityScriptAlert { MinHumidity = 35, MaxHumidity = 37, MinPeriod = TimeSpan.FromMinutes(1) }.Excecute(b);
			AssertRuns(b, a => ((HumidityScriptAlert.CAlert)a).Type.ToString(),
				a => ((HumidityScriptAlert.CAlert)a).Min, a => ((HumidityScriptAlert.CAlert)a).Max);
			// A below alert's Delta is measured from the lower bound: 76 / 255 · 100 ≈ 29.8 %, so
			// 35 − 29.8 = 5.2.
			Assert.Equal(35 - 29.8f, ((HumidityScriptAlert.CAlert)b.Alerts[2]).Delta, 1);
		}

		[Fact]
		public void Summaries_show_the_peak_above_and_the_lowest_below_and_each_sensor_starts_afresh()
		{
			// A temperature run above then below; two humidity sensors, the first ending inside a
			// run above, the second starting in range.
			var temperature = new HDC1010_Temperature(2, null);
			var first = new HDC1010_Humidity(3, null);
			var second = new HDC1010_Humidity(4, null);
			var b = new BrinolorBeacon_v0_VM("AA:BB:CC:DD:EE:FF", new SensorBaseVM[] { temperature, first, second }, null);
			b.ProcessSetting(Convert.FromHexString("000012C0042807003C0A"), 3);
			// Temperature 133, 140, 150, 120, 110 is in, above, above, below, below; the first
			// humidity sensor 92, 100, 110 ends still above; the second 92, 70, 60, 92 dips below
			// and comes back in.
			foreach (var (sensor, levels) in new (SensorBaseVM, string)[] { (temperature, "000005 858C96786E"), (first, "000003 5C646E"), (second, "000004 5C463C5C") })
			{
				sensor.ProcessSetting(b, 0, new byte[4]);
				sensor.ProcessData(b, 0, Convert.FromHexString(levels.Replace(" ", "")));
			}
			new TemperatureScriptAlert { MinTemperature = 21, MaxTemperature = 23, MinPeriod = TimeSpan.FromMinutes(1) }.Excecute(b);
			new HumidityScriptAlert { MinHumidity = 35, MaxHumidity = 37, MinPeriod = TimeSpan.FromMinutes(1) }.Excecute(b);

			// Temperatures are formatted with one decimal and humidities with two, inside a font
			// tag of the given colour.
			string Shown(float value, string unit, string colour) => "<font color=\"" + colour + "\">" + value.ToString(unit == " %" ? "00.00" : "00.0") + unit + "</font>";
			// Red shows the highest reading of the run above (150 → 27.2 °C), Blue the lowest of
			// the run below (110 → 14.7 °C).
			Assert.Equal(new[] { Shown(150 * 0.3125f - 19.6875f, " °C", "Red"), Shown(110 * 0.3125f - 19.6875f, " °C", "Blue") },
				b.Alerts.OfType<TemperatureScriptAlert.CAlert>().Select(a => a.ShortDescription));
			// The first sensor's run, still open at its last reading, yields an alert peaking at
			// 110 (43.14 %); the second sensor's dip to 60 (23.53 %) forms its own alert.
			Assert.Equal(new[] { Shown(110 / 255f * 100, " %", "Red"), Shown(60 / 255f * 100, " %", "Blue") },
				b.Alerts.OfType<HumidityScriptAlert.CAlert>().Select(a => a.ShortDescription));
		}

		[Fact]
		public void Value_axis_is_centred_on_the_series_with_half_the_spread_as_margin()
		{
			(double, double) Centre(params double[] ys)
			{
				var series = new LineSeries();
				series.Points.AddRange(ys.Select((y, i) => new OxyPlot.DataPoint(i, y)));
				var axis = new LinearAxis();
				GraphGenerator.CenterSeries(series, axis);
				return (axis.Minimum, axis.Maximum);
			}

			// An empty series gets the range 0 to 1, and a single value, having no spread, gets a
			// narrow band around it.
			Assert.Equal((0, 1), Centre());
			var (low, high) = Centre(20);
			Assert.Equal(19.9, low, 3);
			Assert.Equal(20.1, high, 3);
			// For 10 and 20 the spread of 10 widens by half to a width of 15, centred on 15.
			Assert.Equal((7.5, 22.5), Centre(10, 20));
			Assert.Equal((0, 75), Centre(10, 20, 60));
		}
	}
}
