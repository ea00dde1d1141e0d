using ARC.Forms;
using Xamarin.Forms;

namespace ARC
{
    /// <summary>
    /// The Xamarin.Forms application: its main page is the start menu inside the navigation page
    /// every other page is pushed on.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            MainPage = new FormMainMenu().GetAsNavigationPage();
        }
    }
}
