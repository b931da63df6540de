using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Brinolor.Scanner
{
    /// <summary>
    /// Pushes the app's reused page instances on the Detail navigation kept by Init; a page already
    /// on that stack is not pushed again.
    /// </summary>
    public static class NavigationExtensions
    {
        private static INavigation mNavigation;

        public static void Init(INavigation navigation)
        {
            mNavigation = navigation;
        }

        public static Task PushAsyncSingle(this INavigation navigation, Page page)
        {
            var target = mNavigation ?? navigation;
            if (target.NavigationStack.Contains(page))
                return Task.CompletedTask;
            return target.PushAsync(page);
        }
    }
}
