/*
 * Drives two servo ports from joystick movement events. Static Init stores the configuration and
 * subscribes static handlers to the movement manager, and Deinit removes them. When moving, each
 * side gets a ServoPositionItem built from its speed, the MIN_SPEED..MAX_SPEED range, and that
 * side's configured stop and target positions. On Stop, a configuration flag chooses between
 * holding the stop positions and releasing both ports. The page shows a title, a Back button and a
 * joystick control. Because the constructor reads the static configuration, Init must run before
 * the page is built.
 */
using ARC.Config;
using ARC.Forms.UC;
using ARC.Forms.UIHelpers;
using TALBEREL.Classes;
using Xamarin.Forms;

namespace ARC.Forms
{
  public class FormModifiedServoMovementPanel : FormMaster
  {
    #region Private Fields

    /// <summary>
    /// Shared by the constructor and the static handler. Only Init sets it, so it is null until
    /// Init runs, and constructing the page before then throws.
    /// </summary>
    private static ConfigurationFormV2 _cf;

    #endregion Private Fields

    #region Public Constructors

    public FormModifiedServoMovementPanel()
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
    /// Adds the handlers on every call, so a second Init without Deinit doubles each movement's
    /// servo commands.
    /// </summary>
    public static void Init(ConfigurationFormV2 cf)
    {
      _cf = cf;
      TALBERELManager.MovementManager.OnMovement2 += MovementManager_OnMovement2;
      TALBERELManager.MovementManager.OnSpeedChanged += MovementManager_OnSpeedChanged;
    }

    public static void Deinit()
    {
      TALBERELManager.MovementManager.OnMovement2 -= MovementManager_OnMovement2;
      TALBERELManager.MovementManager.OnSpeedChanged -= MovementManager_OnSpeedChanged;
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Its body is empty, so speed-change events produce no servo output here.
    /// </summary>
    private static void MovementManager_OnSpeedChanged(int speedLeft, int speedRight)
    {
    }

    /// <summary>
    /// The target positions per direction are: Forward, left forward and right forward. Right, left
    /// forward and right reverse. Reverse, both reverse. Left, left reverse and right forward. A
    /// direction that matches no branch sends nothing.
    /// </summary>
    private static void MovementManager_OnMovement2(MovementManager.MovementDirectionEnum direction, byte speedLeft, byte speedRight)
    {
      if (direction == MovementManager.MovementDirectionEnum.Stop)
      {
        // When ModifiedServoUseStop is true, both ports are set to their configured stop
        // positions. Otherwise the ports are released instead.
        if (_cf.ModifiedServoMovementPanel.ModifiedServoUseStop)
        {
          // This call lists the right port first, while every moving branch lists the left port
          // first.
          TALBERELManager.PrimaryTALBEREL.Servo.SetServoPosition(
            new ServoPositionItem(_cf.ModifiedServoMovementPanel.ModifiedServoRightPort2.Port, _cf.ModifiedServoMovementPanel.ModifiedServoRightStop),
            new ServoPositionItem(_cf.ModifiedServoMovementPanel.ModifiedServoLeftPort2.Port, _cf.ModifiedServoMovementPanel.ModifiedServoLeftStop)
            );
          return;
        }
        TALBERELManager.PrimaryTALBEREL.Servo.ReleaseServo(_cf.ModifiedServoMovementPanel.ModifiedServoRightPort2.Port, _cf.ModifiedServoMovementPanel.ModifiedServoLeftPort2.Port);
        return;
      }
      else if (direction == MovementManager.MovementDirectionEnum.Forward)
      {
        // Each side receives its speed and the speed range together with a stop/target pair. How
        // the final position is computed from these is left to ServoPositionItem.
        TALBERELManager.PrimaryTALBEREL.Servo.SetServoPosition(
        new ServoPositionItem(_cf.ModifiedServoMovementPanel.ModifiedServoLeftPort2.Port, speedLeft, MovementManager.MIN_SPEED, MovementManager.MAX_SPEED, _cf.ModifiedServoMovementPanel.ModifiedServoLeftStop, _cf.ModifiedServoMovementPanel.ModifiedServoLeftForward),
        new ServoPositionItem(_cf.ModifiedServoMovementPanel.ModifiedServoRightPort2.Port, speedRight, MovementManager.MIN_SPEED, MovementManager.MAX_SPEED, _cf.ModifiedServoMovementPanel.ModifiedServoRightStop, _cf.ModifiedServoMovementPanel.ModifiedServoRightForward)
        );
        return;
      }
      else if (direction == MovementManager.MovementDirectionEnum.Right)
      {
        TALBERELManager.PrimaryTALBEREL.Servo.SetServoPosition(
        new ServoPositionItem(_cf.ModifiedServoMovementPanel.ModifiedServoLeftPort2.Port, speedLeft, MovementManager.MIN_SPEED, MovementManager.MAX_SPEED, _cf.ModifiedServoMovementPanel.ModifiedServoLeftStop, _cf.ModifiedServoMovementPanel.ModifiedServoLeftForward),
        new ServoPositionItem(_cf.ModifiedServoMovementPanel.ModifiedServoRightPort2.Port, speedRight, MovementManager.MIN_SPEED, MovementManager.MAX_SPEED, _cf.ModifiedServoMovementPanel.ModifiedServoRightStop, _cf.ModifiedServoMovementPanel.ModifiedServoRightReverse)
        );
        return;
      }
      else if (direction == MovementManager.MovementDirectionEnum.Reverse)
      {
        TALBERELManager.PrimaryTALBEREL.Servo.SetServoPosition(
        new ServoPositionItem(_cf.ModifiedServoMovementPanel.ModifiedServoLeftPort2.Port, speedLeft, MovementManager.MIN_SPEED, MovementManager.MAX_SPEED, _cf.ModifiedServoMovementPanel.ModifiedServoLeftStop, _cf.ModifiedServoMovementPanel.ModifiedServoLeftReverse),
        new ServoPositionItem(_cf.ModifiedServoMovementPanel.ModifiedServoRightPort2.Port, speedRight, MovementManager.MIN_SPEED, MovementManager.MAX_SPEED, _cf.ModifiedServoMovementPanel.ModifiedServoRightStop, _cf.ModifiedServoMovementPanel.ModifiedServoRightReverse)
        );
        return;
      }
      else if (direction == MovementManager.MovementDirectionEnum.Left)
      {
        TALBERELManager.PrimaryTALBEREL.Servo.SetServoPosition(
        new ServoPositionItem(_cf.ModifiedServoMovementPanel.ModifiedServoLeftPort2.Port, speedLeft, MovementManager.MIN_SPEED, MovementManager.MAX_SPEED, _cf.ModifiedServoMovementPanel.ModifiedServoLeftStop, _cf.ModifiedServoMovementPanel.ModifiedServoLeftReverse),
        new ServoPositionItem(_cf.ModifiedServoMovementPanel.ModifiedServoRightPort2.Port, speedRight, MovementManager.MIN_SPEED, MovementManager.MAX_SPEED, _cf.ModifiedServoMovementPanel.ModifiedServoRightStop, _cf.ModifiedServoMovementPanel.ModifiedServoRightForward)
        );
      }
    }

    /// <summary>
    /// PopAsync is not awaited, so navigation finishes after the handler returns.
    /// </summary>
    private void btnBack_Clicked(object sender, System.EventArgs e)
    {
      Navigation.PopAsync();
    }

    #endregion Private Methods
  }
}
