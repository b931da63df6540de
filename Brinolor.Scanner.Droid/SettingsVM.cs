/*
 * Exposes app preferences as bindable properties backed by the Plugin.Settings store reached
 * through Settings.AppSettings, and supplies a fixed catalogue of time zones. No property keeps a
 * field. Each getter reads the store with a literal default, and each setter writes the store and
 * then raises PropertyChanged. Theme also applies the theme app-wide. A single shared instance is
 * built by the static constructor and handed out through Static, which other models such as the
 * scanner page use. GetTimeZoneHelpers builds a new list of display name and identifier pairs on
 * each call.
 */
using System;
using System.Collections.Generic;
using Plugin.Settings;

namespace Brinolor.Scanner
{
    /// <summary>
    /// Every value lives in the settings store, so any number of instances, including ones made
    /// with the implicit public constructor, read and write the same data. Only the instance that
    /// performs a write raises PropertyChanged, so a binding to a different instance does not
    /// refresh.
    /// </summary>
    public class SettingsVM : BaseViewModel
    {
        /// <summary>
        /// The private setter means only this class assigns it, and it is assigned once, in the
        /// static constructor, so callers always get the same instance.
        /// </summary>
        public static SettingsVM Static { get; private set; }

        /// <summary>
        /// The runtime runs a static constructor once, before the first access to any static
        /// member, and concurrent first accesses wait for it, so Static is never null when read
        /// from outside.
        /// </summary>
        static SettingsVM()
        {
            // Constructing the instance reads nothing from the store; values are fetched only when
            // a getter runs.
            Static = new SettingsVM();
        }

        /// <summary>
        /// Theme name, Light when nothing has been saved; any string is accepted and stored, with
        /// no check against known theme names.
        /// </summary>
        public string Theme
        {
            // Reads the store on every access, so nothing is cached. When no entry exists the
            // literal default is returned and nothing is written back.
            get { return Settings.AppSettings.GetValueOrDefault<string>("Theme", "Light"); }
            // Order inside the setter: store, notify, then apply. App.SetTheme runs last, after
            // listeners have already seen the new value, and it receives the string exactly as
            // assigned.
            set
            {
                // Written before the notification so that handlers reacting to PropertyChanged
                // read the new value back from the store through the getter.
                Settings.AppSettings.AddOrUpdateValue("Theme", value);
                // Raised on every assignment, even when the new value equals the stored one,
                // because no comparison is made.
                RaisePropertyChanged("Theme");
                //IF you want to change the current theme
                App.SetTheme(value);
            }
        }

        /// <summary>
        /// Integer setting that reads 10 while nothing is saved. There is no range check, so zero
        /// or negative values are stored and returned as given.
        /// </summary>
        public int ScanningTime
        {
            get { return Settings.AppSettings.GetValueOrDefault<int>("ScanningTime", 10); }
            set
            {
                // The int is stored as is. For example, assigning 30 makes every later read return
                // 30 until another write, while a fresh install reads 10.
                Settings.AppSettings.AddOrUpdateValue("ScanningTime", value);
                // The property name is passed as a literal and has to stay equal to the property
                // name, or bindings listening for ScanningTime will not update.
                RaisePropertyChanged("ScanningTime");
            }
        }

        /// <summary>
        /// Language code string, en when unset; no check against a set of supported codes is done
        /// here.
        /// </summary>
        public string Language
        {
            // The key string must match the one in the setter; the property and its stored entry
            // are tied only by these two literals.
            get { return Settings.AppSettings.GetValueOrDefault<string>("Language", "en"); }
            set
            {
                // Only stores and notifies. Unlike the Theme setter, nothing else is called here.
                Settings.AppSettings.AddOrUpdateValue("Language", value);
                RaisePropertyChanged("Language");
            }
        }

        /// <summary>
        /// Time zone identifier; when nothing is saved, the getter falls back to the device's local
        /// zone id.
        /// </summary>
        public string TimeZone
        {
            // The fallback expression runs on each read that finds no saved value, and nothing is
            // written back, so an unsaved setting keeps following TimeZoneInfo.Local instead of
            // freezing its first value.
            get { return Settings.AppSettings.GetValueOrDefault<string>("TimeZone", System.TimeZoneInfo.Local.Id); }
            set
            {
                // Any string is stored; the setter does not check that the id resolves to a known
                // zone.
                Settings.AppSettings.AddOrUpdateValue("TimeZone", value);
                RaisePropertyChanged("TimeZone");
            }
        }

        /// <summary>
        /// Decimal separator for exports, a period by default. It is kept as a free string, so a
        /// value of several characters is stored as given.
        /// </summary>
        public string ExportDecimalMark
        {
            get { return Settings.AppSettings.GetValueOrDefault<string>("ExportDecimalMark", "."); }
            set
            {
                // The new mark replaces the previous one for every later read, including reads
                // made through other instances.
                Settings.AppSettings.AddOrUpdateValue("ExportDecimalMark", value);
                RaisePropertyChanged("ExportDecimalMark");
            }
        }

        /// <summary>
        /// Date format for exports. The default gives a two-digit month and day, a four-digit year
        /// and a 24-hour time; for example, a time of 14 hours, 5 minutes and 9 seconds renders as
        /// 14:05:09. If the string is passed to DateTime.ToString, the / and : in a .NET custom
        /// format are replaced by the culture's date and time separators unless escaped.
        /// </summary>
        public string ExportDateFormat
        {
            get { return Settings.AppSettings.GetValueOrDefault<string>("ExportDateFormat", "MM/dd/yyyy HH:mm:ss"); }
            set
            {
                // No pattern validation happens here; the string is stored unchanged.
                Settings.AppSettings.AddOrUpdateValue("ExportDateFormat", value);
                RaisePropertyChanged("ExportDateFormat");
            }
        }
        /// <summary>
        /// Returns a newly built list on each call, so callers may sort, filter or modify their
        /// copy without affecting later calls. The entries are fixed in code, and nothing is read
        /// from the system's time zone database.
        /// </summary>
        public static List<TimeZoneHelper> GetTimeZoneHelpers()
        {
            // Entries are ordered by the offset in the display text: the GMT entries first, then
            // eastward offsets rising to +13:00, then westward offsets from -01:00 down to -12:00.
            // The list is therefore not strictly ascending by offset. Within one offset, entries
            // appear in alphabetical order of their display names.
            return new List<TimeZoneHelper>
            {
                new TimeZoneHelper()
                {
                    // Each Id is a Windows-style time zone identifier such as W. Europe Standard
                    // Time, not an IANA name like Europe/Berlin. The offsets in DisplayName are
                    // fixed text and do not change with daylight saving.
                    DisplayName = "(GMT) Casablanca",
                    Id = "Morocco Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT) Greenwich Mean Time : Dublin, Edinburgh, Lisbon, London",
                    Id = "GMT Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT) Monrovia, Reykjavik",
                    Id = "Greenwich Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+01:00) Amsterdam, Berlin, Bern, Rome, Stockholm, Vienna",
                    Id = "W. Europe Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+01:00) Belgrade, Bratislava, Budapest, Ljubljana, Prague",
                    Id = "Central Europe Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+01:00) Brussels, Copenhagen, Madrid, Paris",
                    Id = "Romance Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+01:00) Sarajevo, Skopje, Warsaw, Zagreb",
                    Id = "Central European Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+01:00) West Central Africa",
                    Id = "W. Central Africa Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+02:00) Amman",
                    Id = "Jordan Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+02:00) Athens, Bucharest, Istanbul",
                    Id = "GTB Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+02:00) Beirut",
                    Id = "Middle East Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+02:00) Cairo",
                    Id = "Egypt Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+02:00) Harare, Pretoria",
                    Id = "South Africa Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+02:00) Helsinki, Kyiv, Riga, Sofia, Tallinn, Vilnius",
                    Id = "FLE Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+02:00) Jerusalem",
                    Id = "Israel Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+02:00) Minsk",
                    Id = "E. Europe Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+02:00) Windhoek",
                    Id = "Namibia Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+03:00) Baghdad",
                    Id = "Arabic Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+03:00) Kuwait, Riyadh",
                    Id = "Arab Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+03:00) Moscow, St. Petersburg, Volgograd",
                    Id = "Russian Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+03:00) Nairobi",
                    Id = "E. Africa Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+03:00) Tbilisi",
                    Id = "Georgian Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+03:30) Tehran",
                    Id = "Iran Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+04:00) Abu Dhabi, Muscat",
                    Id = "Arabian Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+04:00) Baku",
                    Id = "Azerbaijan Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+04:00) Yerevan",
                    Id = "Caucasus Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+04:30) Kabul",
                    Id = "Afghanistan Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+05:00) Ekaterinburg",
                    Id = "Ekaterinburg Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+05:00) Islamabad, Karachi",
                    Id = "Pakistan Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+05:00) Tashkent",
                    Id = "West Asia Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+05:30) Chennai, Kolkata, Mumbai, New Delhi",
                    Id = "India Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+05:30) Sri Jayawardenepura",
                    Id = "Sri Lanka Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+05:45) Kathmandu",
                    Id = "Nepal Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+06:00) Almaty, Novosibirsk",
                    Id = "N. Central Asia Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+06:00) Astana, Dhaka",
                    Id = "Central Asia Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+06:30) Yangon (Rangoon)",
                    Id = "Myanmar Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+07:00) Bangkok, Hanoi, Jakarta",
                    Id = "SE Asia Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+07:00) Krasnoyarsk",
                    Id = "North Asia Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+08:00) Beijing, Chongqing, Hong Kong, Urumqi",
                    Id = "China Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+08:00) Irkutsk, Ulaan Bataar",
                    Id = "North Asia East Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+08:00) Kuala Lumpur, Singapore",
                    Id = "Singapore Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+08:00) Perth",
                    Id = "W. Australia Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+08:00) Taipei",
                    Id = "Taipei Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+09:00) Osaka, Sapporo, Tokyo",
                    Id = "Tokyo Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+09:00) Seoul",
                    Id = "Korea Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+09:00) Yakutsk",
                    Id = "Yakutsk Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+09:30) Adelaide",
                    Id = "Cen. Australia Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+09:30) Darwin",
                    Id = "AUS Central Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+10:00) Brisbane",
                    Id = "E. Australia Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+10:00) Canberra, Melbourne, Sydney",
                    Id = "AUS Eastern Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+10:00) Guam, Port Moresby",
                    Id = "West Pacific Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+10:00) Hobart",
                    Id = "Tasmania Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+10:00) Vladivostok",
                    Id = "Vladivostok Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+11:00) Magadan, Solomon Is., New Caledonia",
                    Id = "Central Pacific Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+12:00) Auckland, Wellington",
                    Id = "New Zealand Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+12:00) Fiji, Kamchatka, Marshall Is.",
                    Id = "Fiji Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT+13:00) Nuku'alofa",
                    Id = "Tonga Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-01:00) Azores",
                    Id = "Azores Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-01:00) Cape Verde Is.",
                    Id = "Cape Verde Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-02:00) Mid-Atlantic",
                    Id = "Mid-Atlantic Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-03:00) Brasilia",
                    Id = "E. South America Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-03:00) Buenos Aires",
                    Id = "Argentina Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-03:00) Georgetown",
                    Id = "SA Eastern Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-03:00) Greenland",
                    Id = "Greenland Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-03:00) Montevideo",
                    Id = "Montevideo Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-03:30) Newfoundland",
                    Id = "Newfoundland Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-04:00) Atlantic Time (Canada)",
                    Id = "Atlantic Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-04:00) La Paz",
                    Id = "SA Western Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-04:00) Manaus",
                    Id = "Central Brazilian Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-04:00) Santiago",
                    Id = "Pacific SA Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-04:30) Caracas",
                    Id = "Venezuela Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-05:00) Bogota, Lima, Quito, Rio Branco",
                    Id = "SA Pacific Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-05:00) Eastern Time (US & Canada)",
                    Id = "Eastern Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-05:00) Indiana (East)",
                    Id = "US Eastern Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-06:00) Central America",
                    Id = "Central America Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-06:00) Central Time (US & Canada)",
                    Id = "Central Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-06:00) Guadalajara, Mexico City, Monterrey",
                    Id = "Central Standard Time (Mexico)"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-06:00) Saskatchewan",
                    Id = "Canada Central Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-07:00) Arizona",
                    Id = "US Mountain Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-07:00) Chihuahua, La Paz, Mazatlan",
                    Id = "Mountain Standard Time (Mexico)"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-07:00) Mountain Time (US & Canada)",
                    Id = "Mountain Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-08:00) Pacific Time (US & Canada)",
                    Id = "Pacific Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-08:00) Tijuana, Baja California",
                    Id = "Pacific Standard Time (Mexico)"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-09:00) Alaska",
                    Id = "Alaskan Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-10:00) Hawaii",
                    Id = "Hawaiian Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-11:00) Midway Island, Samoa",
                    Id = "Samoa Standard Time"
                },
                new TimeZoneHelper()
                {
                    DisplayName = "(GMT-12:00) International Date Line West",
                    Id = "Dateline Standard Time"
                }
            };
        }

        /// <summary>
        /// Pairs a readable label with a zone identifier. It is a mutable plain class with no
        /// change notification, so edits made after binding do not refresh views.
        /// </summary>
        public class TimeZoneHelper
        {
            public string DisplayName { get; set; }

            /// <summary>
            /// Kept apart from the label: several entries share one offset in their display text
            /// but each carries its own Id.
            /// </summary>
            public string Id { get; set; }

            /// <summary>
            /// Returning DisplayName lets controls and string conversions that fall back to
            /// ToString show the label instead of the type name. With DisplayName unset, this
            /// returns null.
            /// </summary>
            public override string ToString()
            {
                return DisplayName;
            }
        }
    }
}
