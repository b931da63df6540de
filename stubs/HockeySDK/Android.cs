// Stand-in for HockeyApp's Android managers: registration is logged to standard error, feedback prints a line on the screen.
using System;

namespace HockeyApp.Android
{
    public static class CrashManager
    {
        public static void Register(global::Android.Content.Context context, string appIdentifier)
        {
            Console.Error.WriteLine("[hockeyapp] crash reports registered for " + appIdentifier);
        }
    }

    public static class FeedbackManager
    {
        /// <summary>
        /// Opens no feedback activity, unlike HockeyApp, and ignores the attachments; it only
        /// prints a line.
        /// </summary>
        public static void ShowFeedbackActivity(global::Android.Content.Context context, params global::Android.Net.Uri[] attachments)
        {
            Console.WriteLine("[feedback] feedback screen requested");
        }
    }
}

namespace HockeyApp.Android.Metrics
{
    public static class MetricsManager
    {
        public static void Register(global::Android.App.Application application, string appIdentifier)
        {
            Console.Error.WriteLine("[hockeyapp] metrics registered for " + appIdentifier);
        }
    }
}
