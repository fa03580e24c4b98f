/*
 * Builds in code the card for one player entry: a shadowed, rounded white border around a two-row
 * grid. Row 0 is a text input whose hint and text bind to the item's Hint and Name, with a clear
 * icon that runs ClearCommand when tapped. Row 1 shows the bumpers caption and a yes/no label
 * beside a switch, and both the label and the switch bind to IsBumpersOn. Colours and fonts come
 * from LookupStaticResource and are cast directly, so each of those keys must resolve when this
 * runs. Each call builds a new set of views.
 */
using LoyaltyApp.Content.Base;
using LoyaltyApp.Content.Base.Controls;
using LoyaltyApp.Localization;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BowlingDetailsPage : LoyaltyGeneralContentPage
    {
        /// <summary>
        /// Builds the visual tree for one player entry; every binding is relative to the item's
        /// BindingContext, which must expose Hint, Name, ClearCommand and IsBumpersOn.
        /// </summary>
        private View LoadDataTemplate()
        {
            // The returned root is a plain Grid whose only child is the card border.
            var root = new Grid();

            var border = new SfBorder()
            {
                Margin = new Thickness(10, 5, 10, 5),
                HasShadow = true,
                BackgroundColor = Color.White,
                ShadowColor = Color.LightGray,
                CornerRadius = new Thickness(8),
                BorderColor = Color.White
            };

            // Both rows are Auto with zero spacing, so the card is exactly as tall as the input
            // row plus the bumpers row.
            var grid = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var namesViewBox = new StackLayout()
            {
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(namesViewBox, 0);

            // The trailing view sits inside the input's container, and the transparent background
            // lets the border's white show through.
            var input = new SfTextInputLayout
            {
                TrailingViewPosition = ViewPosition.Inside,
                ContainerBackgroundColor = Color.Transparent
            };
            input.SetBinding(SfTextInputLayout.HintProperty, new Binding("Hint"));

            // The image source is resolved from the name "Clear" by the platform, and the tint
            // comes from the page's "WhiteTwo" resource.
            var imgClear = new ImageView()
            {
                Source = (ImageSource)(new ImageSourceConverter()).ConvertFromInvariantString("Clear"),
                Foreground = (Color)LookupStaticResource("WhiteTwo"),
                HeightRequest = 22,
                WidthRequest = 22,
            };

            var imgClearTap = new TapGestureRecognizer();
            // Tapping the icon runs the item's ClearCommand with no command parameter; the icon
            // has no other tap handling.
            imgClearTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ClearCommand"));
            imgClear.GestureRecognizers.Add(imgClearTap);

            input.TrailingView = imgClear;

            var entry = new Entry
            {
                TextColor = (Color)LookupStaticResource("BlackTwo"),
                FontFamily = (string)LookupStaticResource("RegularFontFamily"),
                FontSize = 16
            };
            // Entry.Text binds two-way by default in Xamarin.Forms, so typing writes straight back
            // into the item's Name.
            entry.SetBinding(Entry.TextProperty, new Binding("Name"));

            input.InputView = entry;

            namesViewBox.Children.Add(input);

            grid.Children.Add(namesViewBox);

            // Column 0 is Auto and fits the caption; column 1 is Star and takes the rest of the
            // width, so End alignment there pushes the yes/no label and switch to the right edge.
            var additionalBox = new Grid()
            {
                Margin = new Thickness(10, 0, 10, 10),
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(additionalBox, 1);

            var additionalText = new Label()
            {
                Text = ResourceStrings.AddNamesPopupPage_AddBumpers,
                TextColor = Color.Black,
                FontFamily = (string)LookupStaticResource("RegularFontFamily"),
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 16
            };
            Grid.SetColumn(additionalText, 0);

            additionalBox.Children.Add(additionalText);

            // The label and the switch share one horizontal stack so they stay together in column
            // 1, with the label's right margin of 10 between them.
            var bumpersInfoBox = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(bumpersInfoBox, 1);

            var infoLabelOne = new Label()
            {
                Text = ResourceStrings.AddNamesPopupPage_No,
                TextColor = Color.Black,
                FontFamily = (string)LookupStaticResource("RegularFontFamily"),
                Margin = new Thickness(0, 0, 10, 0),
                FontSize = 16
            };
            // DataTrigger compares the bound value after converting the string "True" to the
            // property's type, so a bool IsBumpersOn matches here; this trigger swaps the label to
            // the "yes" text.
            infoLabelOne.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsBumpersOn"),
                Value = "True",
                Setters = { new Setter { Property = Label.TextProperty, Value = ResourceStrings.AddNamesPopupPage_Yes } }
            });
            // Restores the "no" text when IsBumpersOn goes back to false, because the Text set in
            // the initializer is not reapplied once the first trigger's setter is removed.
            infoLabelOne.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsBumpersOn"),
                Value = "False",
                Setters = { new Setter { Property = Label.TextProperty, Value = ResourceStrings.AddNamesPopupPage_No } }
            });
            bumpersInfoBox.Children.Add(infoLabelOne);

            // The Custom visual type lets the SwitchSettings supplied by the visual states below
            // set the switch's look.
            var bumpersSwitch = new SfSwitch()
            {
                VisualType = VisualType.Custom
            };
            // Without a Mode, this binding uses SfSwitch's default binding mode for IsOn, which
            // decides whether toggling writes back to IsBumpersOn.
            bumpersSwitch.SetBinding(SfSwitch.IsOnProperty, new Binding("IsBumpersOn"));

            // The group name CommonStates and the state names On and Off must match the names the
            // switch moves to, or these setters never apply.
            VisualStateGroup visualStateGroup = new VisualStateGroup() { Name = "CommonStates" };
            VisualState onState = new VisualState() { Name = "On" };
            // Track is 44 by 25 with corner radius 22; a 20-high thumb in a 25-high track leaves
            // 2.5 above and below, e.g. (25 - 20) / 2 = 2.5.
            onState.Setters.Add(new Setter { Property = SfSwitch.SwitchSettingsProperty, Value = new DefaultSwitchSettings<OnState> { ThumbBorderColor = Color.White, ThumbBorderWidth = 1d, ThumbColor = Color.White, ThumbHeightRequest = 20, ThumbWidthRequest = 20, TrackBorderColor = (Color)LookupStaticResource("DarkMint"), TrackBorderWidth=1, TrackColor = (Color)LookupStaticResource("DarkMint"), TrackHeightRequest = 25, TrackWidthRequest = 44, TrackCornerRadius = 22 } });

            visualStateGroup.States.Add(onState);

            VisualState offState = new VisualState() { Name = "Off" };
            // The Off state repeats the On sizes, so toggling changes only colours: the thumb
            // turns Heather and the track turns white with a WhiteHeather border.
            offState.Setters.Add(new Setter { Property = SfSwitch.SwitchSettingsProperty, Value = new DefaultSwitchSettings<OffState> { ThumbBorderColor = (Color)LookupStaticResource("Heather"), ThumbBorderWidth=1, ThumbColor = (Color)LookupStaticResource("Heather"), ThumbHeightRequest = 20, ThumbWidthRequest = 20, TrackBorderColor = (Color)LookupStaticResource("WhiteHeather"), 
                TrackBorderWidth=1, TrackColor = Color.White, TrackHeightRequest = 25, TrackWidthRequest = 44, TrackCornerRadius = 22 } });

            visualStateGroup.States.Add(offState);

            // The states only take effect once the group is attached to the switch through the
            // VisualStateManager.
            VisualStateManager.GetVisualStateGroups(bumpersSwitch).Add(visualStateGroup);

            bumpersInfoBox.Children.Add(bumpersSwitch);
            additionalBox.Children.Add(bumpersInfoBox);

            grid.Children.Add(additionalBox);

            // The border holds the whole two-row grid as its single content.
            border.Content = grid;

            root.Children.Add(border);

            return root;
        }
    }
}
