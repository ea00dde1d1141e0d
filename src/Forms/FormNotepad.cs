/*
 * Shows a configured note as a read-only page: a bold title, a Back button and the note text, all
 * inside a scroll view. The constructor reads cf immediately, so it must be non-null.
 */
using ARC.Config;
using ARC.Forms.UIHelpers;
using Xamarin.Forms;

namespace ARC.Forms
{
  public class FormNotepad : FormMaster
  {
    #region Private Fields

    private ConfigurationFormV2 _cf;

    #endregion Private Fields

    #region Public Constructors

    public FormNotepad(ConfigurationFormV2 cf)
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

      // The note text is shown as it is in one label. The surrounding ScrollView lets long notes
      // scroll.
      mainLayout.Children.Add(new UILabel(_cf.Notes.Note, NamedSize.Medium));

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
