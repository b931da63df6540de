/*
 * A marker action that carries only a MarkerID string: both Execute and Abort report Success at
 * once, without any device call.
 */
using Brinolor.BeaconsLib.NativeInterfaces;

namespace Brinolor.BeaconsLib.Actions
{
    public class DebugMarker :ActionBase
    {
        public DebugMarker(BLEConnectionStack t_Stack, IBLEManager t_Manager, string t_lp_MarkerID) :base(t_Stack, t_Manager)
        {
            MarkerID = t_lp_MarkerID;
        }

        public override void Abort()
        {
            Success();
        }

        public override void Execute()
        {
            Success();
        }

        public string MarkerID { get; private set; }
    }
}
