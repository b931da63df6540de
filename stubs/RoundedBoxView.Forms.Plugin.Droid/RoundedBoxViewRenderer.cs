// Stand-in for the RoundedBoxView plugin's Android renderer: Init has nothing to set up.
namespace RoundedBoxView.Forms.Plugin.Droid
{
    public static class RoundedBoxViewRenderer
    {
        public static void Init()
        {
        }
    }
}
