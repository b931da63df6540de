/*
 * An action that finishes as soon as a connection succeeds: Execute only asks for a connection
 * through NeedConnect, and SuccessConnect reports Success, while ToString shows the elapsed
 * timeout seconds.
 */
using Brinolor.BeaconsLib.Beacons;
using Brinolor.BeaconsLib.NativeInterfaces;

namespace Brinolor.BeaconsLib.Actions
{
    public class Connect : ActionBase
    {
        public Connect(BLEConnectionStack t_Stack, IBLEManager t_Manager) : base(t_Stack, t_Manager)
        {
        }

        public override string ToString()
        {
            var ltimer = TimeoutTimer;

            if (ltimer != null)
                return "Connect ( " + ltimer.Elapsed.TotalSeconds + " )";

            return "Connect";
        }

        public override void Execute()
        {
            NeedConnect();
        }
        public override void SuccessConnect()
        {
            Success();
        }
    }
}
