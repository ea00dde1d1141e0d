using Xamarin.Forms;

namespace ARC.Forms.UIHelpers
{
	/// <summary>
	/// Full-width, bold menu button with no border and square corners.
	/// </summary>
	public class UIButtonMenu : Button
	{
		/// <summary>
		/// BACKUP string as the control name because some controls will ONLY have TEXT and not an actual name.
		/// </summary>
		public string Name = string.Empty;

		public UIButtonMenu(string text)
		{
			HorizontalOptions = LayoutOptions.Fill;
			TextColor = Color.White;
			BackgroundColor = Color.FromHex("240E3F");
			BorderWidth = 0f;
			CornerRadius = 0;
			Padding = new Thickness(10);
			Text = text;
			FontAttributes = FontAttributes.Bold;
		}
	}
}
