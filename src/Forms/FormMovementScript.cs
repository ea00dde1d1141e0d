/*
 * Runs scripts in response to movement commands and shows a placeholder page saying the control
 * has no interface. Init stores the configuration form in a static field and subscribes a static
 * handler to movement events, and Deinit unsubscribes it. Each movement direction picks the
 * matching script from the stored form's movement script and starts it through the executor looked
 * up by the form's title.
 */
using System;
using ARC.Forms.UIHelpers;
using ARC.Scripting;
using Xamarin.Forms;

namespace ARC.Forms
{
    public class FormMovementScript : FormMaster
    {
        /// <summary>
        /// The field is static so that the static movement handler and the constructor share it.
        /// The constructor reads its Title, so Init must run before a page is created.
        /// </summary>
        private static Config.ConfigurationFormV2 _cf;

        public FormMovementScript()
        {
            var lblTitle = new UILabel(_cf.Title, NamedSize.Large);
            lblTitle.FontAttributes = FontAttributes.Bold;
            lblTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
            mainLayout.Children.Add(lblTitle);

            var btnBack = new UIButton("Back");
            btnBack.HorizontalOptions = LayoutOptions.Start;
            btnBack.Clicked += btnBack_Clicked;
            mainLayout.Children.Add(btnBack);

            var b = new UILabel("This control does not have an interface.");
            mainLayout.Children.Add(b);

            var scrollView = new ScrollView();
            scrollView.Content = mainLayout;
            Content = scrollView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {


            base.OnDisappearing();
        }

        public static void Init(Config.ConfigurationFormV2 cf)
        {
            _cf = cf;
            // Each Init adds one subscription and each Deinit removes one, so every extra Init
            // makes the handler run once more per event.
            TALBERELManager.MovementManager.OnMovement2 += MovementManager_OnMovement2;
        }

        public static void Deinit()
        {
            TALBERELManager.MovementManager.OnMovement2 -= MovementManager_OnMovement2;
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private static void MovementManager_OnMovement2(MovementManager.MovementDirectionEnum direction, byte speedLeft, byte speedRight)
        {
            // Before Init has run, the handler does nothing.
            if (_cf == null) return;

            // The executor is fetched by title on every event.
            var scriptClass = ScriptManager.GetExecutor(_cf.Title);

            // Directions other than these five start no script.
            if (direction == MovementManager.MovementDirectionEnum.Stop)
                scriptClass.StartScriptASync(_cf.MovementScript.ScriptStop);
            else if (direction == MovementManager.MovementDirectionEnum.Forward)
                scriptClass.StartScriptASync(_cf.MovementScript.ScriptForward);
            else if (direction == MovementManager.MovementDirectionEnum.Right)
                scriptClass.StartScriptASync(_cf.MovementScript.ScriptRight);
            else if (direction == MovementManager.MovementDirectionEnum.Reverse)
                scriptClass.StartScriptASync(_cf.MovementScript.ScriptReverse);
            else if (direction == MovementManager.MovementDirectionEnum.Left)
                scriptClass.StartScriptASync(_cf.MovementScript.ScriptLeft);
        }
    }
}
