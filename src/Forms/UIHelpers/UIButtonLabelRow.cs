using Xamarin.Forms;

namespace ARC.Forms.UIHelpers
{
	/// <summary>
	/// Horizontal row with one button and a label next to it.
	/// </summary>
	public class UIButtonLabelRow : StackLayout
	{
		//private variables
		private UIButton _button1;
		private readonly UILabel _label;

		/// <summary>
		/// Initializes a new instance of the <see cref="UIButtonLabelRow"/> class.
		/// </summary>
		/// <param name="text1">The text1.</param>
		/// <param name="text2">The text2.</param>
		public UIButtonLabelRow(string text1, string text2)
		{
			HorizontalOptions = LayoutOptions.Fill;
			Orientation = StackOrientation.Horizontal;

			// Both children use CenterAndExpand, so they share the row width evenly and each is
			// centered within its half.
			_button1 = new UIButton(text1)
			           {
				           HorizontalOptions = LayoutOptions.CenterAndExpand,
				           VerticalOptions = LayoutOptions.CenterAndExpand
			           };
			Children.Add(_button1);
			_label = new UILabel(text2, NamedSize.Medium)
			         {
				         HorizontalOptions = LayoutOptions.CenterAndExpand,
				         VerticalOptions = LayoutOptions.CenterAndExpand
			         };
			Children.Add(_label);
		}

		/// <summary>
		/// Gets the button1.
		/// </summary>
		/// <value>The button1.</value>
		public UIButton Button1 { get { return _button1; } }
		
		/// <summary>
		/// Gets the label.
		/// </summary>
		/// <value>The label.</value>
		public UILabel Label { get { return _label; } }
	}
}
