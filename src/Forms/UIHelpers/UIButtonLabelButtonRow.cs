using ARC.Forms.UIHelpers;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace ARC.Forms.UIHelpers
{
	/// <summary>
	/// Class UIButtonLabelButtonRow.
	/// </summary>
	/// <seealso cref="Xamarin.Forms.StackLayout" />
	public class UIButtonLabelButtonRow : StackLayout
	{
		//private variables
		private readonly UIButton _button1;
		private readonly UILabel _label;
		private readonly UIButton _button2;

		/// <summary>
		/// Initializes a new instance of the <see cref="UIButtonLabelButtonRow"/> class.
		/// </summary>
		/// <param name="btnText1">The BTN text1.</param>
		/// <param name="lblText">Text of the LBL.</param>
		/// <param name="btnText2">The BTN text2.</param>
		public UIButtonLabelButtonRow(string btnText1, string lblText, string btnText2)
		{
			Orientation = StackOrientation.Horizontal;
			HorizontalOptions = LayoutOptions.Fill;
			// The row and each child get the same blue, so no gaps show in another color.
			BackgroundColor = Constants.COLOR_BLUE;

			//the button 1
			_button1 = new UIButton(btnText1);
			_button1.HorizontalOptions = LayoutOptions.Start;
			_button1.TextColor = Color.White;
			_button1.BackgroundColor = Constants.COLOR_BLUE;
			Children.Add(_button1);

			//the label
			_label = new UILabel(lblText, NamedSize.Medium);
			// CenterAndExpand lets the label take up the free space, which pushes the two buttons
			// to the edges.
			_label.HorizontalOptions = LayoutOptions.CenterAndExpand;
			_label.TextColor = Color.White;
			_label.BackgroundColor = Constants.COLOR_BLUE;
			Children.Add(_label);

			//the button 2
			_button2 = new UIButton(btnText2);
			_button2.HorizontalOptions = LayoutOptions.End;
			_button2.TextColor = Color.White;
			_button2.BackgroundColor = Constants.COLOR_BLUE;
			Children.Add(_button2);
		}

		/// <summary>
		/// Gets the label.
		/// </summary>
		/// <value>The label.</value>
		public Label LabelTitle { get { return _label; } }
		
		/// <summary>
		/// Gets the button1.
		/// </summary>
		/// <value>The button1.</value>
		public UIButton Button1 { get { return _button1; } }

		/// <summary>
		/// Gets the button2.
		/// </summary>
		/// <value>The button2.</value>
		public UIButton Button2 { get { return _button2; } }
	}
}
