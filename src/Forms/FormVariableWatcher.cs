/*
 * Shows a text dump of the movement speeds, the sound volume and all script variables, refreshed
 * every two seconds while the page is visible. The timer is created in OnAppearing and disposed in
 * OnDisappearing. Each tick builds the full text on the timer's thread, then sets it on the single
 * label through the main thread.
 */
using System.Linq;
using ARC.Config;
using ARC.Forms.UIHelpers;
using Xamarin.Forms;

namespace ARC.Forms
{
  public class FormVariableWatcher : FormMaster
  {
    #region Private Fields

    private ConfigurationFormV2 _cf;
    /// <summary>
    /// Exists only between OnAppearing and OnDisappearing and is null otherwise.
    /// </summary>
    private System.Timers.Timer _timer;
    /// <summary>
    /// The whole text is replaced on each tick. It shows "Loading..." until the first tick, about
    /// two seconds after the page appears.
    /// </summary>
    private UILabel _lbl;

    #endregion Private Fields

    #region Public Constructors

    public FormVariableWatcher(ConfigurationFormV2 cf)
    {
      _cf = cf;

      UILabel lbl = new UILabel(_cf.Title, NamedSize.Large);
      lbl.FontAttributes = FontAttributes.Bold;
      lbl.HorizontalOptions = LayoutOptions.CenterAndExpand;

      mainLayout.Children.Add(lbl);

      UIButton btn = new UIButton("Back");
      btn.HorizontalOptions = LayoutOptions.Start;
      btn.Clicked += btnBack_Clicked;

      mainLayout.Children.Add(btn);

      _lbl = new UILabel("Loading...", NamedSize.Medium);

      mainLayout.Children.Add(_lbl);

      ScrollView sv = new ScrollView();
      sv.Content = mainLayout;
      Content = sv;
    }

    #endregion Public Constructors

    #region Protected Methods

    protected override void OnAppearing()
    {
      // A new timer is created on each appearance, with a 2000 ms interval.
      _timer = new System.Timers.Timer();
      _timer.Interval = 2000;
      _timer.Elapsed += _timer_Elapsed;
      _timer.Start();

      base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
      // The null check lets OnDisappearing run even if no timer exists. Setting the field to null
      // lets the next OnAppearing start a fresh timer.
      if (_timer != null)
      {
        _timer.Stop();
        _timer.Dispose();
        _timer = null;
      }

      base.OnDisappearing();
    }

    #endregion Protected Methods

    #region Private Methods

    private void btnBack_Clicked(object sender, System.EventArgs e)
    {
      Navigation.PopAsync();
    }

    /// <summary>
    /// The complete text is built before the label is touched, so each refresh makes a single UI
    /// update.
    /// </summary>
    private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      StringBuilderV2 sb = new StringBuilderV2(false);
      sb.AppendFormatLine("[Speed Left]: {0}", TALBERELManager.MovementManager.GetSpeedLeft());
      sb.AppendFormatLine("[Speed Right]: {0}", TALBERELManager.MovementManager.GetSpeedRight());
      // Reads the first TALBEREL in the list, so it needs at least one to exist.
      sb.AppendFormatLine("[Volume]: {0}", TALBERELManager.EZBs[0].SoundV4.Volume);

      // Sorting by key keeps the line order stable between refreshes. Each line reads name: value
      // (type).
      foreach (var variable in Scripting.VariableManager.Variables.OrderBy(v => v.Key))
      {
        sb.AppendFormatLine("{0}: {1} ({2})", variable.Key, variable.Value.Value, variable.Value.Type);
      }

      // Array variables get one line per element with a zero-based index. For example, a key x
      // holding three elements gives x[0], x[1] and x[2].
      foreach (var variable in Scripting.VariableManager.VariablesArray.OrderBy(v => v.Key))
      {
        int index = 0;
        foreach (var varType in variable.Value)
        {
          sb.AppendFormatLine("{0}[{1}]: {2} ({3})", variable.Key, index, varType.Value, varType.Type);
          index++;
        }
      }

      // System.Timers.Timer raises Elapsed on a thread-pool thread, so the label update is posted
      // to the main thread.
      Device.BeginInvokeOnMainThread(() =>
      {
        _lbl.Text = sb.ToString();
      });
    }

    #endregion Private Methods
  }
}
