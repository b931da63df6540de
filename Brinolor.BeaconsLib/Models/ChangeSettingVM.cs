/*
 * Describes one setting write waiting to be sent: the module ID, property ID and already-encoded
 * bytes that ApplyPendingSettings hands to a WriteSettingProperty action.
 */
using Newtonsoft.Json;
using System;
using System.Text;

namespace Brinolor.BeaconsLib.Models
{
    public class ChangeSettingVM : BaseViewModel
    {
        #region fields

        /// <summary>
        /// Both names feed only ToString and are not part of what gets written.
        /// </summary>
        private string DebugModuleName;
        private string PropertyName;

        #endregion fields
        #region constructors

        public ChangeSettingVM(byte t_ModuleID, byte t_PropertyID, byte[] t_Value, string t_lp_DebugModuleName, string t_lp_PropertyName)
        {
            ModuleID = t_ModuleID;
            PropertyID = t_PropertyID;
            // Keeps the array reference as passed, so later changes to that array show up in
            // Value.
            Value = t_Value;

            DebugModuleName = t_lp_DebugModuleName;
            PropertyName = t_lp_PropertyName;
        }

        #endregion constructors
        #region methods

        public override string ToString()
        {
            // Value is shown as hex.
            return DebugModuleName + " - " + PropertyName + " : " + BytesToHexConverter.Convert(Value);
        }

        #endregion methods
        #region properties

        public byte ModuleID { get; private set; }

        public byte PropertyID { get; private set; }

        public byte[] Value { get; private set; }
        #endregion properties
    }
}
