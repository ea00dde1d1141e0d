/*
 * Shows a placeholder page for a script monitor entry: a title, a Back button, a message that the
 * control has not been implemented, a blank spacer, and the configured name and form type. No
 * script is monitored here, and the page holds no state beyond the configuration passed to the
 * constructor.
 */
using ARC.Config;
using ARC.Forms.UIHelpers;
using Xamarin.Forms;

namespace ARC.Forms
{
  public class FormScriptMonitor : FormMaster
  {
    #region Private Fields

    private ConfigurationFormV2 _cf;

    #endregion Private Fields

    #region Public Constructors

    public FormScriptMonitor(ConfigurationFormV2 cf)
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

      mainLayout.Children.Add(new UILabel("This control has not been implemented in mobile, yet", NamedSize.Medium));

      // A label with empty text acts as a blank line between the message and the details below it.
      mainLayout.Children.Add(new UILabel(string.Empty, NamedSize.Medium));

      mainLayout.Children.Add(new UILabel("Name: " + _cf.Title, NamedSize.Medium));

      // The form type is shown through its ToString result.
      mainLayout.Children.Add(new UILabel("Type: " + _cf.FormType.ToString(), NamedSize.Medium));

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

    #region Private Methods

    /// <summary>
    /// Returns to the previous page without awaiting the navigation.
    /// </summary>
    private void btnBack_Clicked(object sender, System.EventArgs e)
    {
      Navigation.PopAsync();
    }

    #endregion Private Methods
  }
}
