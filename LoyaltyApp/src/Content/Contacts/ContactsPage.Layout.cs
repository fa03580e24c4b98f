/*
 * Builds the contacts page's view tree in code. InitializeComponent fills a scrolling six-row grid
 * with a header image, department details with a collapsible description, a read-more toggle,
 * opening hours, a separator, and contact and useful-link sections, then assigns it to
 * InnerContent. Static helpers create the repeated headers, toggles, icons and links with shared
 * colours and resource lookups. Most content comes from bindings on the page's BindingContext.
 * Named resources must already exist in Application.Current.Resources when the page is built.
 */
namespace LoyaltyApp.Content.Contacts
{
    using FFImageLoading.Forms;

    using MelreVio.App.Content;
    using MelreVio.App.Content.ContentPages;
    using MelreVio.App.Content.Controls;

    using LoyaltyApp.Content.Base.Controls;
    using LoyaltyApp.Localization;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class ContactsPage : BaseContentPage
    {
        private static readonly Color HeaderTextColor = Color.FromHex("#1B1F38");
        private static readonly Color AddressTextColor = Color.FromHex("#272935");
        private static readonly Color LinkTextColor = Color.FromHex("#030303");

        private static T GetResource<T>(string key)
        {
            // The direct cast means a missing key or a value of another type throws during page
            // construction instead of yielding a default.
            return (T)Application.Current.Resources[key];
        }

        private static int PlatformValue(int iOS, int android)
        {
            // Other platforms get 0. For example, PlatformValue(1, 5) gives a border thickness of
            // 1 on iOS, 5 on Android and 0 elsewhere.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return iOS;
                case Device.Android:
                    return android;
                default:
                    return 0;
            }
        }

        private static CustomLabel CreateSectionHeader(string text, Thickness margin)
        {
            var label = new CustomLabel
            {
                TextColor = HeaderTextColor,
                FontFamily = GetResource<string>("MediumFontFamily"),
                Text = text,
                Margin = margin
            };
            label.SetValue(CustomLabel.FontSizeSPProperty, 19);
            return label;
        }

        private static CustomLabel CreateToggleLabel(string text, string visibilityPath)
        {
            var label = new CustomLabel
            {
                Text = text,
                TextColor = GetResource<Color>("LightGrayColor"),
                Margin = new Thickness(20, 7, 5, 7)
            };
            // The label and icon for one state share a visibility path, so they appear and hide
            // together.
            label.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            label.SetValue(CustomLabel.FontSizeSPProperty, 14);
            return label;
        }

        private static ImageView CreateToggleIcon(string source, string visibilityPath)
        {
            var icon = new ImageView
            {
                WidthRequest = 16,
                HeightRequest = 16,
                Source = source,
                Foreground = GetResource<Color>("LightGrayColor"),
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(5, 7, 20, 7)
            };
            icon.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            return icon;
        }

        private TextLink CreateContactLink(int row, string textPath, string commandPath, Thickness margin)
        {
            var link = new TextLink
            {
                TextColor = LinkTextColor,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(TextLink)),
                Margin = margin
            };
            Grid.SetRow(link, row);
            Grid.SetColumn(link, 1);
            link.SetBinding(Label.TextProperty, textPath);
            // The command binds with the page as its source, so the path must start with
            // BindingContext to reach the command. The text binding uses whatever context the link
            // inherits.
            link.SetBinding(TextLink.CommandProperty, new Binding(commandPath, source: this));
            return link;
        }

        private static ImageView CreateContactIcon(int row, string source, Thickness margin)
        {
            var icon = new ImageView
            {
                WidthRequest = 24,
                HeightRequest = 24,
                Source = source,
                Foreground = GetResource<Color>("LightGrayColor"),
                Margin = margin
            };
            Grid.SetRow(icon, row);
            // Icons sit in the auto-width column 0 and links in the star column 1, so the same row
            // index pairs an icon with its link.
            Grid.SetColumn(icon, 0);
            return icon;
        }

        /// <summary>
        /// The 1:21:1 column split puts margins around the sections placed in column 1. The header,
        /// expand bar and separator span all three columns. Both descriptions share one cell, and
        /// IsShortText or IsLongText decides which one is visible. The short one is truncated to
        /// two lines.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = Color.White;
            this.SetBinding(BusyMessageProperty, "Message");
            this.SetBinding(IsBusyProperty, "IsBusy");

            var mainGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(21, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            for (var i = 0; i < 6; i++)
            {
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            // Header image
            var headerGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            Grid.SetColumn(headerGrid, 0);
            Grid.SetColumnSpan(headerGrid, 3);
            Grid.SetRow(headerGrid, 0);
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(200) });

            var departmentImage = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                DownsampleToViewSize = true
            };
            departmentImage.SetBinding(CachedImage.SourceProperty, "DepartmentImage");
            headerGrid.Children.Add(departmentImage);

            headerGrid.Children.Add(new Image
            {
                Source = "AboutUs_Crop",
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.AspectFill,
                Margin = new Thickness(-10, 0, -10, -5)
            });
            mainGrid.Children.Add(headerGrid);

            // Department info
            var infoStack = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetColumn(infoStack, 1);
            Grid.SetRow(infoStack, 1);

            var nameLabel = new CustomLabel
            {
                TextColor = HeaderTextColor,
                FontFamily = GetResource<string>("MediumFontFamily"),
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                AutomationId = "AboutUsDepartmentNameLabel"
            };
            nameLabel.SetBinding(Label.TextProperty, "DepartmentName");
            nameLabel.SetValue(CustomLabel.FontSizeSPProperty, 19);
            infoStack.Children.Add(nameLabel);

            var addressLabel = new CustomLabel
            {
                TextColor = AddressTextColor,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 5)
            };
            addressLabel.SetBinding(Label.TextProperty, "DepartmentAddress");
            addressLabel.SetValue(CustomLabel.FontSizeSPProperty, 14);
            infoStack.Children.Add(addressLabel);

            var descriptionGrid = new Grid();
            descriptionGrid.SetBinding(VisualElement.IsVisibleProperty, "DepartmentDescriptionIsNotNullOrEmpty");

            var shortDescription = new MultiLineLabel
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = GetResource<Color>("SteelColor")
            };
            shortDescription.SetValue(MultiLineLabel.LinesProperty, 2);
            shortDescription.SetBinding(VisualElement.IsVisibleProperty, "IsShortText");
            shortDescription.SetValue(CustomLabel.FontSizeSPProperty, 14);
            shortDescription.SetBinding(Label.TextProperty, "DepartmentDescription");
            descriptionGrid.Children.Add(shortDescription);

            var longDescription = new CustomLabel
            {
                TextColor = GetResource<Color>("SteelColor")
            };
            longDescription.SetBinding(VisualElement.IsVisibleProperty, "IsLongText");
            longDescription.SetValue(CustomLabel.FontSizeSPProperty, 14);
            longDescription.SetBinding(Label.TextProperty, "DepartmentDescription");
            descriptionGrid.Children.Add(longDescription);

            infoStack.Children.Add(descriptionGrid);
            mainGrid.Children.Add(infoStack);

            // Read more / read less
            var expandGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(0, 10, 0, 0)
            };
            Grid.SetColumn(expandGrid, 0);
            Grid.SetColumnSpan(expandGrid, 3);
            Grid.SetRow(expandGrid, 2);
            expandGrid.SetBinding(VisualElement.IsVisibleProperty, "DepartmentDescriptionIsNotNullOrEmpty");

            expandGrid.Children.Add(new BoxView
            {
                HeightRequest = 1,
                Color = GetResource<Color>("LightGrayColor"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill
            });

            var expandButton = new MelreVioButton
            {
                BorderColor = GetResource<Color>("LightGrayColor"),
                HorizontalOptions = LayoutOptions.Center
            };
            expandButton.SetBinding(MelreVioButton.CommandProperty, "ExpandTextCommand");
            expandButton.SetValue(MelreVioButton.ColorProperty, Color.White);
            expandButton.SetValue(MelreVioButton.BorderThicknessProperty, PlatformValue(1, 5));
            expandButton.SetValue(MelreVioButton.BorderRadiusProperty, PlatformValue(25, 50));

            var expandContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            expandContent.Children.Add(CreateToggleLabel(ResourceStrings.ContactsPage_ReadMore, "IsShortText"));
            expandContent.Children.Add(CreateToggleLabel(ResourceStrings.ContactsPage_ReadLess, "IsLongText"));
            expandContent.Children.Add(CreateToggleIcon("Down_96px", "IsShortText"));
            expandContent.Children.Add(CreateToggleIcon("Up_96px", "IsLongText"));
            expandButton.Content = expandContent;

            expandGrid.Children.Add(expandButton);
            mainGrid.Children.Add(expandGrid);

            // Opening hours
            var openingHoursStack = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetColumn(openingHoursStack, 1);
            Grid.SetRow(openingHoursStack, 3);
            openingHoursStack.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("HideOpeningHours", converter: GetResource<IValueConverter>("BoolInverse")));

            var openingHoursHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 15, 0, 5)
            };
            var openingHoursLabel = CreateSectionHeader(ResourceStrings.ContactsPage_OpeningHours, default(Thickness));
            openingHoursLabel.VerticalOptions = LayoutOptions.Center;
            openingHoursHeader.Children.Add(openingHoursLabel);
            openingHoursHeader.Children.Add(new ImageView
            {
                WidthRequest = 28,
                HeightRequest = 28,
                Source = "Alarm_Clock",
                Foreground = Color.Black,
                Margin = new Thickness(5, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center
            });
            openingHoursStack.Children.Add(openingHoursHeader);

            var openingHoursList = new RepeaterView();
            openingHoursList.SetBinding(RepeaterView.ItemsSourceProperty, "OpeningHours");
            openingHoursList.SetValue(RepeaterView.ItemTemplateProperty,
                new DataTemplate(new OpeningHoursTemplate { root = this }.LoadDataTemplate));
            openingHoursStack.Children.Add(openingHoursList);
            mainGrid.Children.Add(openingHoursStack);

            var openingHoursSeparator = new BoxView
            {
                HeightRequest = 1,
                Color = GetResource<Color>("LightGrayColor"),
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 10, 0, 0)
            };
            Grid.SetColumn(openingHoursSeparator, 0);
            Grid.SetColumnSpan(openingHoursSeparator, 3);
            Grid.SetRow(openingHoursSeparator, 4);
            openingHoursSeparator.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("HideOpeningHours", converter: GetResource<IValueConverter>("BoolInverse")));
            mainGrid.Children.Add(openingHoursSeparator);

            // Contact us
            var contactStack = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetColumn(contactStack, 1);
            Grid.SetRow(contactStack, 5);

            contactStack.Children.Add(CreateSectionHeader(ResourceStrings.ContactsPage_ContactUs, new Thickness(0, 15, 0, 15)));

            var contactGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            contactGrid.RowDefinitions.Add(new RowDefinition());
            contactGrid.RowDefinitions.Add(new RowDefinition());
            contactGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            contactGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            contactGrid.Children.Add(CreateContactIcon(0, "Phone", default(Thickness)));
            contactGrid.Children.Add(CreateContactLink(0, "DepartmentPhone", "BindingContext.GoToPhoneCommand", new Thickness(30, 0, 0, 0)));
            contactGrid.Children.Add(CreateContactIcon(1, "Email", new Thickness(0, 5, 0, 0)));
            contactGrid.Children.Add(CreateContactLink(1, "DepartmentEmail", "BindingContext.GoToEmailCommand", new Thickness(30, 5, 0, 0)));
            contactStack.Children.Add(contactGrid);

            // Useful links
            var usefulLinksLabel = CreateSectionHeader(ResourceStrings.ContactsPage_UsefulLinks, new Thickness(0, 15, 0, 10));
            usefulLinksLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("UsefulLinks", converter: GetResource<IValueConverter>("AvailabilityToBool")));
            contactStack.Children.Add(usefulLinksLabel);

            var usefulLinksList = new RepeaterView { Margin = new Thickness(0, 0, 0, 10) };
            usefulLinksList.SetBinding(RepeaterView.ItemsSourceProperty, "UsefulLinks");
            usefulLinksList.SetValue(RepeaterView.ItemTemplateProperty,
                new DataTemplate(new UsefulLinksTemplate { root = this }.LoadDataTemplate));
            contactStack.Children.Add(usefulLinksList);

            mainGrid.Children.Add(contactStack);

            InnerContent = new ScrollView { Content = mainGrid };
        }
    }
}
