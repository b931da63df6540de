/*
 * Turns a beacon's sensor readings, or its alerts, into semicolon-delimited CSV text in memory and
 * saves each result through ExportsCommon.SaveFile into the beacon's export folder. Readings give
 * one file per sensor, named after the sensor type. Alerts give one file per script name. Dates
 * use the export date format from the settings, and numbers use the decimal mark from the
 * settings. Any exception, including an item of an unhandled type, stops the export, is tracked,
 * and yields false; files already saved stay on disk.
 */
using Serilog;
using Brinolor.BeaconsLib;
using Brinolor.BeaconsLib.Alerts;
using Brinolor.BeaconsLib.Sensors;
using Brinolor.BeaconsLib.Sensors.BPW34S;
using Brinolor.BeaconsLib.Sensors.HDC1010;
using Brinolor.BeaconsLib.Sensors.SHT20;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Messaging;
using System.Globalization;
using System.Resources;
using PCLStorage;
using CsvHelper;
using CsvHelper.Configuration;

namespace Brinolor.Scanner.Database
{
	public static class CSVExport
	{
		public static async Task<bool> ExportReadings(BrinolorBeaconBase t_Beacon)
		{
			try
			{
				// Only the decimal separator is changed, so the other number-format defaults stay
				// as they are.
				NumberFormatInfo nfi = new NumberFormatInfo();
				nfi.NumberDecimalSeparator = SettingsVM.Static.ExportDecimalMark;
				String df = SettingsVM.Static.ExportDateFormat;

				foreach (var sensor in t_Beacon.Sensors)
				{

					using (var textWriter = new System.IO.StringWriter())
					{
						// A "sep=;" first line makes Excel pick the delimiter regardless of
						// locale.
						textWriter.Write("sep=;\r\n");
						// The values reach CsvHelper already formatted as strings, so its
						// invariant culture doesn't change them; only the delimiter matters.
						var csv = new CsvHelper.CsvWriter(textWriter, new CsvConfiguration(CultureInfo.InvariantCulture) { Delimiter = ";" });
						// The header is taken from the first record's anonymous type. A sensor
						// with null or empty readings therefore still produces a file, holding
						// only the "sep=;" line.
						var writedHeader = false;
						if (sensor.Readings != null)
							foreach (var single in sensor.Readings)
							{
								// A value of 21.456 with a decimal mark of "," is written as
								// "21,46" under the Time;Value header. Any reading of another type
								// throws and ends the whole export.
								if (single is ISensorItem_DateValue)
								{
									var tmp = new
									{
										Time = (single as ISensorItem_DateValue).Date.ToString(df),
										Value = (single as ISensorItem_DateValue).Value.ToString("F2", nfi)
									};

									if (!writedHeader)
									{
										csv.WriteHeader(tmp.GetType());
										csv.NextRecord();
										writedHeader = true;
									}
									csv.WriteRecord(tmp);
									csv.NextRecord();
								}
								else throw new NotImplementedException(single.GetType().ToString());
							}
						csv.Flush();
						// SaveFile replaces invalid file-name characters and overwrites a file of
						// the same name.
						await ExportsCommon.SaveFile(t_Beacon, sensor.Type + ".csv", textWriter.ToString());
					}
				}
				return true;
			}
			catch (Exception exc)
			{
				HockeyApp.MetricsManager.TrackEvent("CSVExport_ReadingsError",
					new Dictionary<string, string> { { "Exception", exc.ToStringSafe() } },
					new Dictionary<string, double>());
				return false;
			}
		}

		public static async Task<bool> ExportAlerts(BrinolorBeaconBase t_Beacon)
		{
			try
			{
				NumberFormatInfo nfi = new NumberFormatInfo();
				nfi.NumberDecimalSeparator = SettingsVM.Static.ExportDecimalMark;
				String df = SettingsVM.Static.ExportDateFormat;

				// The cast assumes the beacon is a BrinolorBeacon_v0_VM; any other type throws and
				// ends up in the false result.
				var alertGroups = ((t_Beacon as Brinolor.BeaconsLib.Models.ViewModels.BrinolorBeacon_v0_VM).Alerts).GroupBy(q => q.ScriptName);
				// The group key (the script name) becomes the file name.
				foreach (var alertGroup in alertGroups)
				{
					using (var textWriter = new System.IO.StringWriter())
					{
						textWriter.Write("sep=;\r\n");
						var csv = new CsvHelper.CsvWriter(textWriter, new CsvConfiguration(CultureInfo.InvariantCulture) { Delimiter = ";" });
						var writedHeader = false;
						foreach (var single in alertGroup)
						{
							// Both alert kinds produce the same columns
							// (Start;End;Max;Min;Av;Median), so a group can take one header. The
							// numbers use the general format with no fixed digit count.
							if (single is TemperatureScriptAlert.CAlert)
							{
								var alert = (single as TemperatureScriptAlert.CAlert);
								var tmp = new
								{
									Start = alert.Start.ToString(df),
									End = alert.End.ToString(df),
									Max = alert.Max.ToString(nfi),
									Min = alert.Min.ToString(nfi),
									Av = alert.Avg.ToString(nfi),
									Median = alert.Median.ToString(nfi)
								};

								if (!writedHeader)
								{
									csv.WriteHeader(tmp.GetType());
									csv.NextRecord();
									writedHeader = true;
								}
								csv.WriteRecord(tmp);
								csv.NextRecord();
							}
							else if (single is HumidityScriptAlert.CAlert)
							{
								var alert = (single as HumidityScriptAlert.CAlert);
								var tmp = new
								{
									Start = alert.Start.ToString(df),
									End = alert.End.ToString(df),
									Max = alert.Max.ToString(nfi),
									Min = alert.Min.ToString(nfi),
									Av = alert.Avg.ToString(nfi),
									Median = alert.Median.ToString(nfi)
								};

								if (!writedHeader)
								{
									csv.WriteHeader(tmp.GetType());
									csv.NextRecord();
									writedHeader = true;
								}
								csv.WriteRecord(tmp);
								csv.NextRecord();
							}
							else throw new NotImplementedException(single.GetType().ToString());
						}
						csv.Flush();
						// Each group's text is saved only after all of its rows are written, so a
						// throw mid-group saves nothing for that group.
						await ExportsCommon.SaveFile(t_Beacon, alertGroup.Key + ".csv", textWriter.ToString());
					}
				}
				return true;
			}
			catch (Exception exc)
			{
				HockeyApp.MetricsManager.TrackEvent("CSVExport_AlertsError",
					new Dictionary<string, string> { { "Exception", exc.ToStringSafe() } },
					new Dictionary<string, double>());
				return false;
			}
		}
	}
}
