/*
 * Builds the lane-naming page in code instead of XAML. InitializeComponent fills the page
 * resources first, so every later LookupStaticResource call, including those in the player
 * template, finds the page colors. It then lays out a header with the lane, start time and
 * registered count, an SfListView of players with an add-player footer, and a save button. The
 * constructor sets a BowlingDetailsViewModel as the binding context after that, so every binding
 * resolves against it.
 */
using System;
using System.Collections.Generic;
using LoyaltyApp.Content.Booking.BowlingModels;
using LoyaltyApp.Content.Converters;
using LoyaltyApp.Localization;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace LoyaltyApp.Content.Booking {

    public partial class BowlingDetailsPage : LoyaltyApp.Content.Base.LoyaltyGeneralContentPage {

        /// <summary>
        /// Names the players of one lane; saveAction gets the lane and its named players after a
        /// successful save.
        /// </summary>
        public BowlingDetailsPage(PlayerConfigModel playerConfig, Action<BowlingLaneModel, List<PlayerModel>> saveAction) {
            // This must run before the binding context is set, because it creates the controls and
            // bindings that the view model then fills.
            InitializeComponent();
            this.BindingContext = new BowlingDetailsViewModel(playerConfig, saveAction);
        }

        /// <summary>
        /// Builds the page in code: a header, the player list and a save button.
        /// </summary>
        private void InitializeComponent() {
            var caseConverter = new StringCaseConverter();

            this.Resources = new ResourceDictionary {
                { "caseConverter", caseConverter },
                { "DarkMint", Color.FromHex("#55D37F") },
                { "Heather", Color.FromHex("#B6B2BD") },
                { "WhiteHeather", Color.FromHex("#E5E5E5") },
                { "CharcoalGrey", Color.FromHex("#2D2E3B") },
                { "WhiteTwo", Color.FromHex("#D8D8D8") },
                { "LightGrey", Color.FromHex("#F6F7F6") },
                { "BlackTwo", Color.FromHex("#030303") },
                { "DodgerBlue", Color.FromHex("#4B89FC") },
                { "GrayWhite", Color.FromHex("#FCFCFC") }
            };

            this.Title = ResourceStrings.AddNamesPopupPage_AddNames;
            this.SetBinding(Page.IsBusyProperty, new Binding("IsBusy"));

            var rootGrid = new Grid {
                BackgroundColor = (Color)LookupStaticResource("GrayWhite"),
                Margin = new Thickness(10)
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var headerBorder = new SfBorder {
                BackgroundColor = (Color)LookupStaticResource("LightGrey"),
                BorderColor = Color.Transparent,
                Margin = new Thickness(10, 10, 10, 10)
            };
            Grid.SetRow(headerBorder, 0);

            var headerGrid = new Grid {
                Margin = new Thickness(10, 15, 10, 15)
            };
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var laneLabel = new Label {
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16,
                FontFamily = (string)LookupStaticResource("MediumFontFamily"),
                Margin = new Thickness(0, 0, 0, 5)
            };
            laneLabel.SetBinding(Label.TextProperty, new Binding("Lane.Name"));
            Grid.SetRow(laneLabel, 0);
            headerGrid.Children.Add(laneLabel);

            var detailsLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(detailsLayout, 1);

            var startTimeLabel = new Label {
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16,
                FontFamily = (string)LookupStaticResource("MediumFontFamily"),
                Margin = new Thickness(0, 0, 12, 0)
            };
            startTimeLabel.SetBinding(Label.TextProperty, new Binding("StartTime", stringFormat: "{0:HH:mm}"));
            detailsLayout.Children.Add(startTimeLabel);

            var registeredPeopleLabel = new Label {
                Text = ResourceStrings.AddNamesPopupPage_RegisteredPeople,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16,
                FontFamily = (string)LookupStaticResource("MediumFontFamily"),
                Margin = new Thickness(0, 0, 2, 0)
            };
            detailsLayout.Children.Add(registeredPeopleLabel);

            var registeredPeopleCountLabel = new Label {
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16,
                FontFamily = (string)LookupStaticResource("MediumFontFamily")
            };
            registeredPeopleCountLabel.SetBinding(Label.TextProperty, new Binding("RegisteredPeopleCount"));
            detailsLayout.Children.Add(registeredPeopleCountLabel);

            headerGrid.Children.Add(detailsLayout);
            headerBorder.Content = headerGrid;
            rootGrid.Children.Add(headerBorder);

            var playersLayout = new StackLayout {
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(playersLayout, 1);

            var playersList = new SfListView {
                AutoFitMode = AutoFitMode.DynamicHeight,
                SelectionBackgroundColor = Color.Transparent
            };
            playersList.SetBinding(SfListView.ItemsSourceProperty, new Binding("Players"));

            var itemLoader = new PlayerItemTemplate { root = this };
            var itemTemplate = new DataTemplate(itemLoader.LoadDataTemplate);
            itemLoader.parentValues = new object[] { itemTemplate, playersList, playersLayout, rootGrid, this };
            playersList.ItemTemplate = itemTemplate;

            var footerLoader = new PlayerFooterTemplate { root = this };
            var footerTemplate = new DataTemplate(footerLoader.LoadDataTemplate);
            footerLoader.parentValues = new object[] { footerTemplate, playersList, playersLayout, rootGrid, this };
            playersList.FooterTemplate = footerTemplate;

            playersLayout.Children.Add(playersList);
            rootGrid.Children.Add(playersLayout);

            var saveButton = new SfButton {
                HorizontalOptions = LayoutOptions.Fill,
                Style = (Style)LookupStaticResource("BrandedButton"),
                Margin = new Thickness(10)
            };
            Grid.SetRow(saveButton, 2);
            saveButton.SetBinding(SfButton.CommandProperty, new Binding("SaveCommand"));
            saveButton.BackgroundColor = (Color)LookupStaticResource("MainColor");
            saveButton.BorderColor = (Color)LookupStaticResource("ButtonBorderColor");
            saveButton.TextColor = (Color)LookupStaticResource("ButtonTextColor");
            saveButton.SetBinding(SfButton.TextProperty, new Binding(".",
                converter: caseConverter,
                converterParameter: "toupper",
                source: ResourceStrings.AddNamesPopupPage_Save));
            saveButton.FontSize = 18;

            var transparentBorderTrigger = new Trigger(typeof(SfButton)) {
                Property = SfButton.BorderColorProperty,
                Value = "Transparent"
            };
            transparentBorderTrigger.Setters.Add(new Setter {
                Property = SfButton.BorderWidthProperty,
                Value = 0d
            });
            saveButton.Triggers.Add(transparentBorderTrigger);

            rootGrid.Children.Add(saveButton);
            this.InnerContent = rootGrid;
        }

        /// <summary>
        /// Page resources are checked first, then application resources; a key found in neither
        /// throws from the application dictionary indexer.
        /// </summary>
        private object LookupStaticResource(string key) {
            if (this.Resources != null && this.Resources.TryGetValue(key, out var value)) {
                return value;
            }
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// The list calls LoadDataTemplate through this class once for each row it creates, so each
        /// player row gets its own tree of views.
        /// </summary>
        private class PlayerItemTemplate {
            internal BowlingDetailsPage root;
            internal object[] parentValues;

            internal object LoadDataTemplate() {
                return root.LoadDataTemplate();
            }
        }

        /// <summary>
        /// The footer's "+" adds an empty player row; it is hidden once the lane is full.
        /// </summary>
        private class PlayerFooterTemplate {
            internal BowlingDetailsPage root;
            internal object[] parentValues;

            internal object LoadDataTemplate() {
                var addPlayerLabel = new Label {
                    Text = "+",
                    TextColor = (Color)root.LookupStaticResource("DarkMint"),
                    FontSize = 30,
                    HorizontalOptions = LayoutOptions.Center
                };
                addPlayerLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAddPlayerEnable"));
                // A Label has no command of its own, so the tap gesture carries AddPlayerCommand.
                var addPlayerTap = new TapGestureRecognizer();
                addPlayerTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("AddPlayerCommand"));
                addPlayerLabel.GestureRecognizers.Add(addPlayerTap);
                return addPlayerLabel;
            }
        }
    }
}
