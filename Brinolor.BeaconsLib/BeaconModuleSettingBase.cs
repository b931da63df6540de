using Brinolor.BeaconsLib.Beacons;
using Brinolor.BeaconsLib.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Brinolor.BeaconsLib
{
    /// <summary>
    /// Base for one module's settings. Properties marked with BeaconSettingPropertyAttribute are
    /// found by reflection, and their changes are queued on the beacon as pending settings.
    /// </summary>
    public abstract class BeaconModuleSettingBase : INotifyPropertyChanged
    {
        public BeaconModuleSettingBase(BrinolorBeaconBase t_Beacon,byte t_ModuleID)
        {
            mBeacon = t_Beacon;
            mModuleID = t_ModuleID;
            // Only attributed properties get an ID; Set throws KeyNotFoundException for a property
            // that is not in this map.
            foreach (PropertyInfo p_Prop in this.GetType().GetRuntimeProperties())
            {
                BeaconSettingPropertyAttribute p_Attr = p_Prop.GetCustomAttribute<BeaconSettingPropertyAttribute>();
                if (p_Attr != null)
                {
                    PropertiesIDs.Add(p_Prop.Name, p_Attr.ID);
                }
            }
        }

        private bool mProcessed;
        /// <summary>
        /// была ли уже обработка входящей настройки
        /// </summary>
        public bool Processed
        {
            get {return mProcessed;}
            // The beacon raises both notifications because the setting lives on it.
            private set { mProcessed = value; mBeacon.RaisePropertyChanged("BeaconSetting"); mBeacon.RaisePropertyChanged("Processed"); } 
        }


        /// <summary>
        /// обработка полученной от маячка настройки
        /// </summary>
        public virtual int Process(byte[] t_Buffer, int t_n_Offset)
        {
            // Derived classes read their fields and return the offset after them; the base
            // consumes no bytes.
            Processed = true;
            return t_n_Offset;
        }

        /// <summary>
        /// маячок которого относится эта настройка
        /// </summary>
        protected BrinolorBeaconBase mBeacon;
        private byte mModuleID;
        public byte ModuleID { get { return mModuleID; } }
        private Dictionary<string, byte> PropertiesIDs = new Dictionary<string, byte>();

        /// <summary>
        /// сенсор вкл выкл
        /// </summary>
        public bool IsOn
        {
            // IsOn works only when the beacon is a BrinolorBeacon_v0; for any other type the cast
            // gives null and the access throws.
            get { return (mBeacon as BrinolorBeacon_v0).IsSensorOn(ModuleID); }
            set { (mBeacon as BrinolorBeacon_v0).SetSensorOn(ModuleID, value); }
        }


        /// <summary>
        /// Признак подавления уведомлений и отправки изменений в сеттерах
        /// </summary>
        public bool SupressNotification = true;

        protected void Set<T>(Expression<Func<T>> t_Property,
                              ref T t_Field, T t_Value,
                              byte[] t_BeaconValue = null)
        {
            var memberExpression = t_Property.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("You must pass a lambda of the form: '() => Class.Property' or '() => object.Property'");
            }
            Set(ref t_Field, t_Value, t_BeaconValue, memberExpression.Member.Name);
        }
        /// <summary>
        /// The same as the expression form, with the property name given by the caller.
        /// </summary>
        protected void Set<T>(ref T t_Field, T t_Value, byte[] t_BeaconValue = null, [CallerMemberName] string t_lp_PropertyName = null)
        {
            // TimeSpans are compared by total milliseconds before the general Equals check.
            if (t_Value is TimeSpan)
            {
                TimeSpan l_Field = (TimeSpan)(object)t_Field;
                TimeSpan l_Value = (TimeSpan)(object)t_Value;
                if (l_Field.TotalMilliseconds == l_Value.TotalMilliseconds) return;
            }
            // An equal value returns early, so nothing is queued and no event is raised.
            if (Equals(t_Field, t_Value)) return;
            t_Field = t_Value;
            // The field is still stored while notifications are suppressed, but nothing is queued
            // or raised, which fits loading values read from the beacon.
            if (SupressNotification) return;            

            // Module 1 is labelled "Device"; any other module must match a sensor ID on the
            // beacon, or FirstOrDefault returns null and GetType throws.
            mBeacon.AddPendingSetting(new ChangeSettingVM(mModuleID,PropertiesIDs[t_lp_PropertyName], t_BeaconValue, mModuleID == 1 ? "Device" : mBeacon.Sensors.FirstOrDefault(q => q.ID == mModuleID).GetType().Name, t_lp_PropertyName));



            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(t_lp_PropertyName));
        }
        /// <summary>
        /// уведомление об изменении любой настройки
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
