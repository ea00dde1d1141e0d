/*
 * Drives two H-bridge channels from movement events, using digital ports taken from a
 * configuration. Init stores the configuration in a static field and subscribes a static handler
 * to the movement manager's OnMovement2 event, and Deinit removes that handler. The handler maps
 * each direction to on/off values for four ports and writes them all in one SetDigitalPort call.
 * The page itself shows the configuration title, a Back button and a joystick control inside a
 * scroll view.
 */
using System;
using Xamarin.Forms;
using TALBEREL;
using TALBEREL.Classes;
using ARC.Forms.UIHelpers;
using ARC.Config;
using ARC.Forms.UC;

namespace ARC.Forms
{
    public class FormHBridgeMovementPanel : FormMaster
    {
        /// <summary>
        /// Static and shared by the page and the handler. Init must run before the constructor,
        /// because the constructor reads its Title.
        /// </summary>
        private static ConfigurationFormV2 _cf;

        public FormHBridgeMovementPanel() : base()
        {
            UILabel lblTitle = new UILabel(_cf.Title, NamedSize.Large);
            lblTitle.FontAttributes = FontAttributes.Bold;
            lblTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
            mainLayout.Children.Add(lblTitle);

            UIButton btnBack = new UIButton("Back");
            btnBack.HorizontalOptions = LayoutOptions.Start;
            btnBack.Clicked += btnBack_Clicked;
            mainLayout.Children.Add(btnBack);

            UC.UCJoystickWithButtons ucc = new ARC.Forms.UC.UCJoystickWithButtons();
            mainLayout.Children.Add(ucc);

            var sv = new ScrollView();
            sv.Content = mainLayout;

            Content = sv;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        public static void Init(ConfigurationFormV2 cf)
        {
            _cf = cf;

            // Each Init adds one more subscription, so every Init needs exactly one matching
            // Deinit or the handler runs more than once per event.
            TALBERELManager.MovementManager.OnMovement2 += MovementManager_OnMovement2;
        }

        public static void Deinit()
        { 
            TALBERELManager.MovementManager.OnMovement2 -= MovementManager_OnMovement2;
        }

        /// <summary>
        /// Runs for every movement event between Init and Deinit, whether or not the page is
        /// showing. Forward turns on both A ports and Reverse turns on both B ports. Right turns on
        /// left A and right B, Left turns on left B and right A, and Stop turns all four off. Any
        /// other direction writes nothing, so the ports keep their previous state.
        /// </summary>
        private static void MovementManager_OnMovement2(MovementManager.MovementDirectionEnum direction, byte speedLeft, byte speedRight)
        {
            // In every branch the entries are ordered left A, left B, right A, right B.
            DigitalItem[] l = new DigitalItem[4];

            if (direction == MovementManager.MovementDirectionEnum.Stop)
            {
                l[0] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeLeftTriggerAv2.DigitalPort, false);
                l[1] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeLeftTriggerBv2.DigitalPort, false);
                l[2] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeRightTriggerAv2.DigitalPort, false);
                l[3] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeRightTriggerBv2.DigitalPort, false);

                // All four port values are sent in a single call rather than four separate writes.
                TALBERELManager.PrimaryTALBEREL.Digital.SetDigitalPort(l);
            }
            else if (direction == MovementManager.MovementDirectionEnum.Forward)
            {
                l[0] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeLeftTriggerAv2.DigitalPort, true);
                l[1] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeLeftTriggerBv2.DigitalPort, false);
                l[2] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeRightTriggerAv2.DigitalPort, true);
                l[3] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeRightTriggerBv2.DigitalPort, false);

                TALBERELManager.PrimaryTALBEREL.Digital.SetDigitalPort(l);
            }
            else if (direction == MovementManager.MovementDirectionEnum.Right)
            {
                l[0] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeLeftTriggerAv2.DigitalPort, true);
                l[1] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeLeftTriggerBv2.DigitalPort, false);
                l[2] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeRightTriggerAv2.DigitalPort, false);
                l[3] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeRightTriggerBv2.DigitalPort, true);

                TALBERELManager.PrimaryTALBEREL.Digital.SetDigitalPort(l);
            }
            else if (direction == MovementManager.MovementDirectionEnum.Reverse)
            {
                l[0] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeLeftTriggerAv2.DigitalPort, false);
                l[1] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeLeftTriggerBv2.DigitalPort, true);
                l[2] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeRightTriggerAv2.DigitalPort, false);
                l[3] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeRightTriggerBv2.DigitalPort, true);

                TALBERELManager.PrimaryTALBEREL.Digital.SetDigitalPort(l);
            }
            else if (direction == MovementManager.MovementDirectionEnum.Left)
            {
                l[0] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeLeftTriggerAv2.DigitalPort, false);
                l[1] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeLeftTriggerBv2.DigitalPort, true);
                l[2] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeRightTriggerAv2.DigitalPort, true);
                l[3] = new DigitalItem(_cf.HBridgeMovementPanel.HBridgeRightTriggerBv2.DigitalPort, false);

                TALBERELManager.PrimaryTALBEREL.Digital.SetDigitalPort(l);
            }
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }


    }
}
