/*
 * Drives a two-motor H-bridge from joystick movement events. Static Init stores the configuration
 * and subscribes two static handlers to the movement manager, and Deinit removes them. On each
 * movement event the handler sets the four direction pins and then writes one PWM duty value per
 * side, scaled from the speeds. The page itself only shows a title, a Back button and a joystick
 * control. Because the constructor reads the static configuration, Init must run before the page
 * is built, and that state is shared by every instance.
 */
using ARC.Config;
using ARC.Forms.UC;
using ARC.Forms.UIHelpers;
using TALBEREL;
using TALBEREL.Classes;
using Xamarin.Forms;

namespace ARC.Forms
{
  public class FormHBridgePWMMovementPanel : FormMaster
  {
    #region Private Fields

    /// <summary>
    /// Shared by the constructor and the static handler. Only Init sets it, so it stays null until
    /// Init runs, and building the page before then throws on the Title read.
    /// </summary>
    private static ConfigurationFormV2 _cf;

    #endregion Private Fields

    #region Public Constructors

    public FormHBridgePWMMovementPanel()
    {
      UILabel lbl = new UILabel(_cf.Title, NamedSize.Large);
      lbl.FontAttributes = FontAttributes.Bold;
      lbl.HorizontalOptions = LayoutOptions.CenterAndExpand;

      mainLayout.Children.Add(lbl);

      UIButton btn = new UIButton("Back");
      btn.HorizontalOptions = LayoutOptions.Start;
      btn.Clicked += btnBack_Clicked;

      mainLayout.Children.Add(btn);

      mainLayout.Children.Add(new UCJoystickWithButtons());

      // Wrapping mainLayout in a ScrollView lets the page scroll when its content is taller than
      // the screen.
      ScrollView sv = new ScrollView();
      sv.Content = mainLayout;
      Content = sv;
    }

    #endregion Public Constructors

    #region Protected Methods

    protected override void OnAppearing()
    {
      base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
      base.OnDisappearing();
    }

    #endregion Protected Methods

    #region Public Methods

    /// <summary>
    /// Each call adds the handlers again, so calling Init twice without Deinit makes every movement
    /// event drive the ports twice.
    /// </summary>
    public static void Init(ConfigurationFormV2 cf)
    {
      _cf = cf;
      TALBERELManager.MovementManager.OnMovement2 += MovementManager_OnMovement2;
      TALBERELManager.MovementManager.OnSpeedChanged += MovementManager_OnSpeedChanged;
    }

    /// <summary>
    /// Removes the handlers but leaves _cf set.
    /// </summary>
    public static void Deinit()
    {
      TALBERELManager.MovementManager.OnMovement2 -= MovementManager_OnMovement2;
      TALBERELManager.MovementManager.OnSpeedChanged -= MovementManager_OnSpeedChanged;
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Subscribed and removed together with the movement handler, but its body is empty, so
    /// speed-change events send nothing to the hardware here.
    /// </summary>
    private static void MovementManager_OnSpeedChanged(int speedLeft, int speedRight)
    {
    }

    /// <summary>
    /// Each side has an A and a B pin, and the pin that is high sets the turning direction: A high
    /// means forward, B high means reverse. Forward drives A on both sides and Reverse drives B on
    /// both sides. Right drives left A and right B, and Left drives left B and right A, so the two
    /// sides counter-rotate. A direction that matches no branch sends nothing.
    /// </summary>
    private static void MovementManager_OnMovement2(MovementManager.MovementDirectionEnum direction, byte speedLeft, byte speedRight)
    {
      // Both duty values are rescaled from the MIN_SPEED..MAX_SPEED range to 0..100 before the
      // direction is checked, so they are computed even for Stop, where they go unused.
      byte pwmLeft = (byte)TALBEREL.Functions.RemapScalar(speedLeft, MovementManager.MIN_SPEED, MovementManager.MAX_SPEED, 0, 100);
      byte pwmRight = (byte)TALBEREL.Functions.RemapScalar(speedRight, MovementManager.MIN_SPEED, MovementManager.MAX_SPEED, 0, 100);

      // The slot order is always left A, left B, right A, right B. Every branch fills all four
      // slots before sending them in one call.
      var digPorts = new DigitalItem[4];

      // Stop sets all four pins low and returns without calling SetPWM, so the last duty values
      // written stay on the PWM ports.
      if (direction == MovementManager.MovementDirectionEnum.Stop)
      {
        digPorts[0] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeLeftTriggerAv2.DigitalPort, false);
        digPorts[1] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeLeftTriggerBv2.DigitalPort, false);
        digPorts[2] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeRightTriggerAv2.DigitalPort, false);
        digPorts[3] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeRightTriggerBv2.DigitalPort, false);
        TALBERELManager.PrimaryTALBEREL.Digital.SetDigitalPort(digPorts);
        return;
      }
      else if (direction == MovementManager.MovementDirectionEnum.Forward)
      {
        // Forward: A high and B low on both sides.
        digPorts[0] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeLeftTriggerAv2.DigitalPort, true);
        digPorts[1] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeLeftTriggerBv2.DigitalPort, false);
        digPorts[2] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeRightTriggerAv2.DigitalPort, true);
        digPorts[3] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeRightTriggerBv2.DigitalPort, false);
        TALBERELManager.PrimaryTALBEREL.Digital.SetDigitalPort(digPorts);
        // The direction pins are written first, in their own call. The duty values follow in a
        // second call, using the DigitalPort of the left and right PWM entries.
        TALBERELManager.PrimaryTALBEREL.PWM.SetPWM(new PWMItem(_cf.HBridgePWMMovementPanel.HBridgeLeftPWMv2.DigitalPort, pwmLeft), new PWMItem(_cf.HBridgePWMMovementPanel.HBridgeRightPWMv2.DigitalPort, pwmRight));
        return;
      }
      else if (direction == MovementManager.MovementDirectionEnum.Right)
      {
        // Right: the left side runs as for Forward and the right side as for Reverse.
        digPorts[0] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeLeftTriggerAv2.DigitalPort, true);
        digPorts[1] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeLeftTriggerBv2.DigitalPort, false);
        digPorts[2] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeRightTriggerAv2.DigitalPort, false);
        digPorts[3] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeRightTriggerBv2.DigitalPort, true);
        TALBERELManager.PrimaryTALBEREL.Digital.SetDigitalPort(digPorts);
        TALBERELManager.PrimaryTALBEREL.PWM.SetPWM(new PWMItem(_cf.HBridgePWMMovementPanel.HBridgeLeftPWMv2.DigitalPort, pwmLeft), new PWMItem(_cf.HBridgePWMMovementPanel.HBridgeRightPWMv2.DigitalPort, pwmRight));
        return;
      }
      else if (direction == MovementManager.MovementDirectionEnum.Reverse)
      {
        // Reverse: B high and A low on both sides, the mirror of Forward.
        digPorts[0] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeLeftTriggerAv2.DigitalPort, false);
        digPorts[1] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeLeftTriggerBv2.DigitalPort, true);
        digPorts[2] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeRightTriggerAv2.DigitalPort, false);
        digPorts[3] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeRightTriggerBv2.DigitalPort, true);
        TALBERELManager.PrimaryTALBEREL.Digital.SetDigitalPort(digPorts);
        TALBERELManager.PrimaryTALBEREL.PWM.SetPWM(new PWMItem(_cf.HBridgePWMMovementPanel.HBridgeLeftPWMv2.DigitalPort, pwmLeft), new PWMItem(_cf.HBridgePWMMovementPanel.HBridgeRightPWMv2.DigitalPort, pwmRight));
        return;
      }
      else if (direction == MovementManager.MovementDirectionEnum.Left)
      {
        // Left: the mirror of Right, with the left side reversed and the right side forward.
        digPorts[0] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeLeftTriggerAv2.DigitalPort, false);
        digPorts[1] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeLeftTriggerBv2.DigitalPort, true);
        digPorts[2] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeRightTriggerAv2.DigitalPort, true);
        digPorts[3] = new DigitalItem(_cf.HBridgePWMMovementPanel.HBridgeRightTriggerBv2.DigitalPort, false);
        TALBERELManager.PrimaryTALBEREL.Digital.SetDigitalPort(digPorts);
        TALBERELManager.PrimaryTALBEREL.PWM.SetPWM(new PWMItem(_cf.HBridgePWMMovementPanel.HBridgeLeftPWMv2.DigitalPort, pwmLeft), new PWMItem(_cf.HBridgePWMMovementPanel.HBridgeRightPWMv2.DigitalPort, pwmRight));
      }
    }

    /// <summary>
    /// PopAsync is not awaited, so the handler returns before the page has been removed.
    /// </summary>
    private void btnBack_Clicked(object sender, System.EventArgs e)
    {
      Navigation.PopAsync();
    }

    #endregion Private Methods
  }
}
