/*
 * Builds a reusable DataTemplate that renders one summary entry as a bound view: a horizontal row
 * pairing a name with its bold, accent-coloured display value, followed by a right-aligned
 * last-log date that shows only when the item reports one. The page also holds fields for its
 * header, three name/value label pairs, an advice area and a logbook button.
 */
namespace CydeBex
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	
	public partial class SummaryPage : Xamarin.Forms.ContentPage
	{
		global::Xamarin.Forms.StackLayout _summaryPageMainLayout;
		
		global::Xamarin.Forms.Label _labelHeader;
		
		global::Xamarin.Forms.Label _labelName1;
		
		global::Xamarin.Forms.Label _labelValue1;
		
		global::Xamarin.Forms.Label _labelName3;
		
		global::Xamarin.Forms.Label _labelValue3;
		
		global::Xamarin.Forms.Label _labelName2;
		
		global::Xamarin.Forms.Label _labelValue2;
		
		global::Xamarin.Forms.StackLayout _summaryPageAdviceLayout;
		
		global::Xamarin.Forms.Label _labelAdviceTimestamp;
		
		global::Xamarin.Forms.Label _labelAdvice;
		
		global::Xamarin.Forms.Button _logbookButton;
		
		internal static DataTemplate CreateSummaryItemTemplate()
		{
			// The factory lambda runs for each rendered item, so every item gets its own fresh
			// controls, and each binding resolves by property name against that item's
			// BindingContext.
			return new DataTemplate(() =>
			{
				var itemLayout = new StackLayout();
				
				var valueRowLayout = new StackLayout();
				valueRowLayout.Orientation = StackOrientation.Horizontal;
				
				var nameLabel = new Label();
				nameLabel.SetBinding(Label.TextProperty, "Name");
				nameLabel.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
				// FillAndExpand lets the name take the leftover width, which pushes the value
				// label to the row's right edge.
				nameLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
				valueRowLayout.Children.Add(nameLabel);
				
				var displayLabel = new Label();
				displayLabel.SetBinding(Label.TextProperty, "Display");
				displayLabel.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
				displayLabel.SetDynamicResource(Label.TextColorProperty, "Accent");
				displayLabel.FontAttributes = FontAttributes.Bold;
				displayLabel.HorizontalOptions = LayoutOptions.End;
				displayLabel.HorizontalTextAlignment = TextAlignment.End;
				valueRowLayout.Children.Add(displayLabel);
				
				itemLayout.Children.Add(valueRowLayout);
				
				var lastLogDateLabel = new Label();
				// Visibility is bound apart from the text, so the date label is hidden whenever
				// HasLastLogDate is false, even if LastLogDate holds text.
				lastLogDateLabel.SetBinding(VisualElement.IsVisibleProperty, "HasLastLogDate");
				lastLogDateLabel.SetBinding(Label.TextProperty, "LastLogDate");
				lastLogDateLabel.SetDynamicResource(VisualElement.StyleProperty, "labelAdviceTimestamp");
				lastLogDateLabel.HorizontalTextAlignment = TextAlignment.End;
				lastLogDateLabel.HorizontalOptions = LayoutOptions.End;
				itemLayout.Children.Add(lastLogDateLabel);
				
				return itemLayout;
			});
		}
	}
}
