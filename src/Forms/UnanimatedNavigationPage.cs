using Xamarin.Forms;

namespace ARC.Forms
{
    /// <summary>
    /// Navigation page whose pushes and pops are never animated, whatever the caller asks: each
    /// request is marked unanimated before the platform handles it.
    /// </summary>
    public class UnanimatedNavigationPage : NavigationPage
    {
        public UnanimatedNavigationPage(Page root) : base(root)
        {
            PushRequested += (sender, e) => e.Animated = false;
            PopRequested += (sender, e) => e.Animated = false;
            PopToRootRequested += (sender, e) => e.Animated = false;
        }
    }
}
