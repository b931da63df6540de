/*
 * Registers itself for activity lifecycle callbacks when the application starts. It keeps
 * CrossCurrentActivity pointing at the most recently created, started or resumed activity, so
 * plugin code can reach it. The paused, stopped, destroyed and save-state callbacks do nothing.
 */
using System;


using Android.App;
using Android.Runtime;
using Android.OS;
using Android.Content.PM;

using Plugin.CurrentActivity;
using Android.Content;
using DeviceOrientation.Forms.Plugin.Abstractions;

namespace Brinolor.Scanner.Droid
{
    [Application]
    public class MainApplication : Application, Android.App.Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Xamarin.Android uses this constructor to create the managed object for the Java-side
        /// application.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
          :base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Activities created after this registration update the current activity.
            RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        /// <summary>
        /// A destroyed activity is not cleared, so CrossCurrentActivity keeps whichever activity
        /// was set last.
        /// </summary>
        public void OnActivityDestroyed(Activity activity)
        {
            
        }

        public void OnActivityPaused(Activity activity)
        {
            
        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
            
        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
            
        }
    }
}
