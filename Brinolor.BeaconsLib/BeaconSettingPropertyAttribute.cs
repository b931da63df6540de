/*
 * Tags a setting property with a byte ID, which BeaconModuleSettingBase looks up by property name.
 */
using System;

namespace Brinolor.BeaconsLib
{
    public class BeaconSettingPropertyAttribute : Attribute
    {
        public BeaconSettingPropertyAttribute(byte t_ID)
        {
            ID = t_ID;
        }

        public byte ID
        {
            get;
            private set;
        }
    }
}
