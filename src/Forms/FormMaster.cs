/*
 * Base page for the app's forms: it hides the navigation bar and provides a padded vertical layout
 * that subclasses fill and place into their own Content.
 */
using Xamarin.Forms;

namespace ARC.Forms
{
    public class FormMaster : ContentPage
    {
        public StackLayout mainLayout;
        public FormMaster()
        {
            mainLayout = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10, 10, 10, 0), BackgroundColor = Color.FromHex("442E5F") };

            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
