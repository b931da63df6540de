/*
 * Asks the connection stack to disconnect and reports Success when SuccessDisconnect arrives. It
 * uses a one-second timeout. If a connection succeeds while it runs, SuccessConnect requests the
 * disconnect again.
 */
using System;
using Brinolor.BeaconsLib.NativeInterfaces;

namespace Brinolor.BeaconsLib.Actions
{
    public class Disconnect : ActionBase
    {
        public Disconnect(BLEConnectionStack t_Stack, IBLEManager t_Manager) : base(t_Stack, t_Manager)
        {
            TimeoutPeriod = TimeSpan.FromSeconds(1);
        }

        public override string ToString()
        {
            var ltimer = TimeoutTimer;

            if (ltimer != null)
                return "Disconnect ( " + ltimer.Elapsed.TotalSeconds + " )";

            return "Disconnect";
        }        

        public override void Execute()
        {
            mStack.Disconnect();
        }

        public override void SuccessDisconnect()
        {            
            Success();
        }

        public override void SuccessConnect()
        {
            mStack.Disconnect();
        }
    }
}
