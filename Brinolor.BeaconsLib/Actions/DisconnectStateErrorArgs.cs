/*
 * Error details holding a raw integer disconnect state, which ToString renders as "DisconnectState
 * : " followed by the number.
 */
namespace Brinolor.BeaconsLib.Actions
{
    public class DisconnectStateErrorArgs : ActionErrorArgsBase
    {
        public DisconnectStateErrorArgs (int t_n_DisconnectState)
        {
            DisconnectState = t_n_DisconnectState;
        }

        public override string ToString()
        {
            return "DisconnectState : " + DisconnectState;
        }

        public int DisconnectState { get; private set; }
    }
}
