/*
 * Shows a full-screen screenshot of the saved project and lays invisible tap targets over it, one
 * per configured form whose Desktop value is 0, so tapping a spot on the picture opens that form's
 * page. The position and size stored for each form are scaled into screen units using per-unit
 * factors derived from the screen size and the project's control grid. The layout is rebuilt on
 * every appearance and emptied on every disappearance, which keeps pushes and pops from stacking
 * duplicate children. A tap zooms and fades the layout, pushes the form's page, and then restores
 * scale and opacity for the return trip.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ARC.Config;
using ARC.Forms.UIHelpers;
using TALBEREL;
using Xamarin.Forms;
using TapGestureRecognizer = Xamarin.Forms.TapGestureRecognizer;

namespace ARC.Forms
{
    public class FormDesktop : ContentPage
    {
        private AbsoluteLayout _asl;

        public FormDesktop()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            _asl = new AbsoluteLayout();
            _asl.HorizontalOptions = LayoutOptions.FillAndExpand;
            _asl.VerticalOptions = LayoutOptions.FillAndExpand;
            _asl.Padding = new Thickness(0, 0, 0, 0);
            _asl.Margin = new Thickness(0, 0, 0, 0);

            Content = _asl;
        }

        protected override void OnAppearing()
        {
            // The two factors convert stored form coordinates to screen units. For instance, with
            // a width factor of 2, a form at LeftLocation 10 and Width 50 becomes x 20 and width
            // 100, and the int casts below truncate any fraction.
            var widthPerUC = Functions.GetScalarFromRange((int)FormMainMenu._SCREEN_SIZE.Width, FormMainMenu._APP_CONFIG.UCControlWidth, 0);
            var heightPerUC = Functions.GetScalarFromRange((int)FormMainMenu._SCREEN_SIZE.Height, FormMainMenu._APP_CONFIG.UCControlHeight, 0);

            var background = new Image();
            // FromStream takes a factory, so a fresh MemoryStream over the screenshot bytes is
            // made whenever the image source is read.
            background.Source = ImageSource.FromStream(() => new MemoryStream(FormMainMenu._APP_CONFIG.Screenshot));

            background.Aspect = Aspect.Fill;
            _asl.Children.Add(background, new Rectangle(0, 0, FormMainMenu._SCREEN_SIZE.Width, FormMainMenu._SCREEN_SIZE.Height));


            foreach (var cf in FormMainMenu._APP_CONFIG.ConfigurationFormList)
            {
                // Only forms placed on desktop 0 get a hotspot, and all others are skipped.
                if (cf.Desktop == 0)
                {
                    var x = (int)(cf.LeftLocation * widthPerUC);
                    var y = (int)(cf.TopLocation * heightPerUC);
                    var width = (int)(cf.Width * widthPerUC);
                    var height = (int)(cf.Height * heightPerUC);

                    var r = new Rectangle(x, y, width, height);

                    var b = new UIHelpers.UIBoxView();
                    // The title stored in Name is the key that b_Clicked uses to find this form
                    // again.
                    b.Name = cf.Title;
                    // Both colours are transparent so the box catches taps without hiding the
                    // screenshot beneath it.
                    b.BackgroundColor = Color.Transparent;
                    b.Color = Color.Transparent;
                    b.Clicked += b_Clicked;

                    _asl.Children.Add(b, r);
                }
            }

            var iconBack = new Image();
            iconBack.VerticalOptions = LayoutOptions.Start;
            iconBack.HorizontalOptions = LayoutOptions.Start;
            iconBack.Source = ImageSource.FromResource("ARC.backIcon.png", (System.Reflection.Assembly)null);
            iconBack.Aspect = Aspect.Fill;
            iconBack.IsOpaque = true;
            iconBack.Opacity = 0.7d;
            iconBack.Margin = new Thickness(0, 0, 0, 0);
            iconBack.WidthRequest = 30;
            iconBack.HeightRequest = 30;

            iconBack.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PopAsync();

                })
            });

            // Added last so it sits above the background and the hotspots in the absolute layout.
            _asl.Children.Add(iconBack, new Point(0, 0));

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Removing all children here is what lets OnAppearing add them again without
            // duplicates.
            _asl.Children.Clear();
            base.OnDisappearing();
        }

        private async void b_Clicked(UIBoxView sender)
        {
            try
            {
                var name = sender.Name;

                var cf = FormMainMenu.GetConfigurationFormByName(name);

                var newPage = FormMainMenu.GetActivityPage(cf);
                // Both animations run together over 250 ms, enlarging the layout tenfold while
                // fading it out before the new page is pushed.
                await Task.WhenAll(
                            _asl.ScaleTo(10, 250),
                            _asl.FadeTo(0, 250));

                await Navigation.PushAsync(newPage);

                // Scale and opacity are restored after the push so the layout is visible again
                // when this page reappears. Any exception in the lookup, animation or navigation
                // is logged instead of escaping this async void handler.
                _asl.Scale = 1;
                _asl.Opacity = 1;
            }
            catch (Exception e)
            {
                TALBERELManager.Log("Error in desktop mode tap gesture. {0}", e);
            }

        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
