/*
 * Uses Java reflection to call a non-public setHasEmbeddedTabs(boolean) on the action bar object
 * that sits in a private mActionBar field. SetHasEmbeddedTabs passes the caller's flag and
 * swallows the listed reflection exceptions silently. forceActionbarTabs always passes false
 * through disableEmbeddedTabs and prints any Java exception instead of throwing it.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using Android.Support.V7.App;
using Android.Graphics.Drawables;

namespace Brinolor.Scanner.Droid
{
    using Java.Lang;
    using Java.Lang.Reflect;
    using Android.Support.V7.App;
    using Android.Support.V7.App;

    public class ActionBarUtils
    {
        public static void SetHasEmbeddedTabs(Java.Lang.Object inActionBar, bool hasEmbeddedTabs)
        {
            Java.Lang.Class actionBarClass = inActionBar.Class;

            // GetDeclaredField only sees fields declared on that exact class, so for these two
            // class names the lookup starts two levels up for the JBMR2 class and one level up for
            // the JB class.
            if ("android.support.v7.app.ActionBarImplJBMR2" == actionBarClass.Name)
            {
                actionBarClass = actionBarClass.Superclass.Superclass;
            }
            else if ("android.support.v7.app.ActionBarImplJB" == actionBarClass.Name)
            {
                actionBarClass = actionBarClass.Superclass;
            }

            try
            {
                Java.Lang.Reflect.Field actionBarField = actionBarClass.GetDeclaredField("mActionBar");
                actionBarField.Accessible = true;
                // The wrapped object replaces inActionBar and its class replaces actionBarClass.
                // If the field is missing, the original object and the class found above are used
                // for the method lookup.
                inActionBar = actionBarField.Get(inActionBar);
                actionBarClass = inActionBar.Class;
            }
            catch (IllegalAccessException e)
            {
            }
            catch (IllegalArgumentException e)
            {
            }
            catch (NoSuchFieldException e)
            {
            }

            try
            {
                // The lookup needs a parameter of exactly the primitive boolean type.
                Method method = actionBarClass.GetDeclaredMethod("setHasEmbeddedTabs", Java.Lang.Boolean.Type);
                method.Accessible = true;
                method.Invoke(inActionBar, new Java.Lang.Object[] { hasEmbeddedTabs });

            }
            catch (NoSuchMethodException e)
            {
            }
            catch (InvocationTargetException e)
            {
            }
            catch (IllegalAccessException e)
            {
            }
            catch (IllegalArgumentException e)
            {
            }
        }

        public static void forceActionbarTabs(Android.Support.V7.App.ActionBarActivity activity)
        {

            ActionBar actionBar = activity.SupportActionBar;

            // Hack the method setHasEmbeddedTabs() which is only available to 4.0 and up
            if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.IceCreamSandwich)
            {
                // Below API 14, the support action bar itself is passed in without reading
                // mActionBar.
                disableEmbeddedTabs(actionBar);
                return;
            }

            try
            {
                Java.Lang.Reflect.Field field = actionBar.Class.GetDeclaredField("mActionBar");
                field.Accessible = true;
                // From API 14 on, the object in the support bar's mActionBar field gets its
                // embedded tabs turned off.
                disableEmbeddedTabs(field.Get(actionBar));
            }
            catch (Java.Lang.Exception e)
            {
                e.PrintStackTrace();
            }

        }

        /// <summary>
        /// Calls setHasEmbeddedTabs(false) on the given object by reflection and prints any Java
        /// exception.
        /// </summary>
        private static void disableEmbeddedTabs(Java.Lang.Object actionBar)
        {
            try
            {
                Java.Lang.Class class_ActionBar;
                class_ActionBar = actionBar.Class;
                Java.Lang.Reflect.Method method = class_ActionBar.GetDeclaredMethod("setHasEmbeddedTabs",
                         new Java.Lang.Class[] { Java.Lang.Boolean.Type });

                method.Accessible = true;
                method.Invoke(actionBar, false);
            }
            catch (Java.Lang.Exception e)
            {
                e.PrintStackTrace();
            }
        }
    }
}
