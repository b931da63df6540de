// Stand-in for Serilog.Sinks.Xamarin's AndroidLog sink: the log goes to standard error through the console sink.
using Serilog.Configuration;
using Serilog.Events;

namespace Serilog
{
    public static class LoggerConfigurationXamarinExtensions
    {
        public static LoggerConfiguration AndroidLog(this LoggerSinkConfiguration sinkConfiguration, LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum)
        {
            return sinkConfiguration.Console(restrictedToMinimumLevel, standardErrorFromLevel: LevelAlias.Minimum);
        }
    }
}
