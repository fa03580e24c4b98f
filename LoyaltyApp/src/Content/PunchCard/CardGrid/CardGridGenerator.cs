/*
 * Builds a Xamarin.Forms Grid that draws a punch card's stamps, five per row, below a header row.
 * GenerateGrid works out the stamp and row counts, then the column layout; that step also writes
 * the stamp row height into the supplied GridRowConfig, which CreateGrid then reads. It then walks
 * the stamps in order, one row at a time. Each stamp gets a fill image, a border image and a
 * number or icon, coloured by whether it has been used and whether it is the card's last slot.
 */
using LoyaltyApp.Content.Base.Controls;
using LoyaltyApp.Infrastructure.Services.PunchCard;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace LoyaltyApp.Content.PunchCard.CardGrid
{
    public class CardGridGenerator : ICardGridGenerator
    {
        /// <summary>
        /// Five stamp slots per row; GetColumnsConfig turns these into 1 + 2 × 5 = 11 columns,
        /// matching COLUMN_GRID_COUNT.
        /// </summary>
        const int ROW_STAMPS_COUNT = 5;
        const int COLUMN_GRID_COUNT = 11;

        const string GIFT_IMAGE_SOURCE = "Stamp_Gift_96px.png";
        const string PUNCH_CARD_IMAGE_SOURCE = "Stamp_Paid_96px.png";
        const string STAMP_BACKGROUND = "New_Moon_96px.png";
        const string STAMP_STATE_BACKGROUND = "Circled_Thin_96px.png";

        readonly Color LightGrayColor = Color.FromHex("#6c6f86");
        readonly Color DarkGrayColor = Color.FromHex("#282A36");
        /// <summary>
        /// These resource lookups run when the generator is constructed, so Application.Current and
        /// the "Orange", "MainColor" and "DarkSlateGrayColor" keys must already exist by then.
        /// </summary>
        readonly Color OrangeColor = (Color)Application.Current.Resources["Orange"];
        readonly Color MainColor = (Color)Application.Current.Resources["MainColor"];
        readonly Color DarkSlateGrayColor = (Color)Application.Current.Resources["DarkSlateGrayColor"];

        public Grid GenerateGrid(LoyaltyAppPunchCardModel punchCard, GridRowConfig gridRowConfig, bool isGiftEnabled)
        {
            var cardMode = punchCard.CardMode;
            // In Punch mode an extra slot is appended for the gift reward, so 10 stamps produce 11
            // cells.
            var punchCardStampsCount = cardMode == CardMode.Punch ? punchCard.NumberOfStamps + 1
                                                                  : punchCard.NumberOfStamps;

            var rowCount = GetRowsCount(punchCardStampsCount, ROW_STAMPS_COUNT);
            // For example, 11 stamps give 3 stamp rows, plus the header row at index 0, for 4 grid
            // rows in all.
            rowCount++;     // Zero row.

            // Must run before CreateGrid, because it overwrites gridRowConfig.RowHeight, and
            // CreateGrid and the stamp images use that value.
            var columnConfig = GetColumnsConfig(ROW_STAMPS_COUNT, gridRowConfig);
            // With the alternating layout these are columns 1, 3, 5, 7 and 9; index j of the inner
            // loop selects the j-th of them.
            var gridColumnIndexes = columnConfig.Where(c => c.Value.IsIcon)
                                                .Select(c => c.Key)
                                                .ToList();

            var grid = CreateGrid(rowCount, columnConfig.Select(c => c.Value).ToList(), gridRowConfig.ZeroRowHeight, gridRowConfig.RowHeight);

            var isPreviousStampUsed = false;
            var stampsValue = punchCardStampsCount;
            var stampsCurrentValue = punchCard.StampCurrentValue;
            var stampImageSource = GetStampImageSource(cardMode, punchCard.StampIcon);

            var boxView = new BoxView
            {
                BackgroundColor = DarkGrayColor,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(gridRowConfig.BackgroundBoxMargin, 0, gridRowConfig.BackgroundBoxMargin, 0)
            };

            // A dark box behind every stamp row, starting at row 1 so the header image in row 0 is
            // not covered.
            grid.Children.Add(boxView, 0, 1);
            Grid.SetColumnSpan(boxView, COLUMN_GRID_COUNT);
            Grid.SetRowSpan(boxView, rowCount - 1);

            var zeroRowBackgroundImage = GetRowBackgroundImage(gridRowConfig.ZeroRowImageSource);

            grid.Children.Add(zeroRowBackgroundImage, 0, 0);
            Grid.SetColumnSpan(zeroRowBackgroundImage, COLUMN_GRID_COUNT);

            for (int i = 1; i < rowCount; i++)
            {
                var rowBackgroundImage = GetRowBackgroundImage(gridRowConfig.RowImageSource);

                grid.Children.Add(rowBackgroundImage, 0, i);
                Grid.SetColumnSpan(rowBackgroundImage, COLUMN_GRID_COUNT);

                // Every row holds five stamps except possibly the last; 11 stamps give rows of 5,
                // 5 and 1.
                var stampsCountInRow = stampsValue > ROW_STAMPS_COUNT ? ROW_STAMPS_COUNT : stampsValue;

                for (var j = 0; j < stampsCountInRow; j++)
                {
                    // stampsCurrentValue counts down one per slot, so the first StampCurrentValue
                    // slots count as used; it may go negative afterwards without harm.
                    var isStampUsed = stampsCurrentValue > 0;
                    // stampsValue is the number of slots not yet drawn, including this one, so it
                    // reaches 1 exactly at the final slot.
                    var isLastStamp = stampsValue == 1;

                    // Stamp background image
                    var stampFillBackgroundImage = GetStampFillBackgroundImage(cardMode, isStampUsed, isLastStamp, gridRowConfig.RowHeight);
                    // Fill, border and content are all added to the same cell, in that order, so
                    // the later children draw on top.
                    grid.Children.Add(stampFillBackgroundImage, gridColumnIndexes[j], i);

                    var stampBorderBackgroundImage = GetStampBorderBackgroundImage(cardMode, isStampUsed, isLastStamp, gridRowConfig.RowHeight, isGiftEnabled);
                    grid.Children.Add(stampBorderBackgroundImage, gridColumnIndexes[j], i);

                    // StampView
                    var stampValue = punchCardStampsCount - stampsValue + 1;
                    var view = isLastStamp ? GetLastStampView(cardMode, stampImageSource, isStampUsed, isPreviousStampUsed, stampValue)
                                           : GetStampView(stampImageSource, isStampUsed, stampValue);

                    var layout = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center
                    };
                    layout.Children.Add(view);
                    grid.Children.Add(layout, gridColumnIndexes[j], i);

                    stampsCurrentValue--;
                    stampsValue--;
                    // The Punch-mode gift slot is coloured by whether the stamp just before it is
                    // used, so this carries that state into the next iteration.
                    isPreviousStampUsed = isStampUsed;
                }
            }

            return grid;
        }

        private Image GetRowBackgroundImage(string source)
        {
            return new Image
            {
                Source = source,
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.AspectFill
            };
        }

        /// <summary>
        /// Ceiling division: 10 stamps give 2 rows, and 11 give 3.
        /// </summary>
        private int GetRowsCount(int numberOfStamps, int rowStampsCount)
        {
            var rowCount = numberOfStamps / rowStampsCount;
            if ((numberOfStamps % rowStampsCount) > 0)
            {
                rowCount++;
            }

            return rowCount;
        }

        /// <summary>
        /// Builds 11 star-sized columns: outer margins of 23, five icon columns of 48 and four gaps
        /// of 16.
        /// </summary>
        private Dictionary<int, GridColumnConfig> GetColumnsConfig(int rowStampsCount, GridRowConfig gridRowConfig)
        {
            var index = 0;

            var dictionary = new Dictionary<int, GridColumnConfig>
            {
                { index, new GridColumnConfig { IsIcon = false, GridLength = new GridLength(23, GridUnitType.Star) } }
            };

            for (var i = 0; i < rowStampsCount; i++)
            {
                dictionary.Add(++index, new GridColumnConfig { IsIcon = true, GridLength = new GridLength(48, GridUnitType.Star) });
                dictionary.Add(++index, new GridColumnConfig { IsIcon = false, GridLength = new GridLength(16, GridUnitType.Star) });
            }

            // The loop's last entry is a gap of 16; it is widened to 23 so it mirrors the left
            // margin.
            dictionary[index].GridLength = new GridLength(23, GridUnitType.Star);

            var totalWidth = App.ScreenWidth;
            // Star weights total 23 + 5 × 48 + 4 × 16 + 23 = 350, so each icon column takes 48/350
            // of the screen width.
            var iconWidthPercentage = 48.0 / dictionary.Sum(x => x.Value.GridLength.Value);

            var iconColumnWidth = totalWidth * iconWidthPercentage;

            // Sets the row height equal to one icon column's width, so each stamp cell is square.
            gridRowConfig.RowHeight = iconColumnWidth;

            return dictionary;
        }

        /// <summary>
        /// Row 0 takes zeroRowHeight and the remaining rowCount − 1 rows take rowHeight; zero
        /// spacing keeps the star proportions matching the width computed in GetColumnsConfig.
        /// </summary>
        private Grid CreateGrid(int rowCount, System.Collections.Generic.List<GridColumnConfig> columnsConfig, double zeroRowHeight, double rowHeight)
        {
            var grid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions = new RowDefinitionCollection(),
                ColumnDefinitions = new ColumnDefinitionCollection()
            };

            grid.RowDefinitions.Add(new RowDefinition { Height = zeroRowHeight });

            for (var i = 0; i < rowCount - 1; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = rowHeight });
            }

            for (var i = 0; i < columnsConfig.Count; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = columnsConfig[i].GridLength });
            }

            return grid;
        }

        /// <summary>
        /// Only Gift mode with an icon set uses a per-icon file, named from the StampIcon value;
        /// every other case uses the paid-stamp image.
        /// </summary>
        private string GetStampImageSource(CardMode cardMode, StampIcon? stampIcon)
            => cardMode == CardMode.Gift && stampIcon.HasValue
                ? $"Stamp_{stampIcon}_96px.png"
                : PUNCH_CARD_IMAGE_SOURCE;

        private ImageView GetStampFillBackgroundImage(CardMode cardMode, bool isUsed, bool isLastStamp, double rowHeight)
            => GetStampBackgroundImage(cardMode, isUsed, isLastStamp, STAMP_BACKGROUND, DarkGrayColor, DarkSlateGrayColor, rowHeight);

        private ImageView GetStampBorderBackgroundImage(CardMode cardMode, bool isUsed, bool isLastStamp, double rowHeight, bool isGiftEnabled = false)
            => GetStampBackgroundImage(cardMode, isUsed, isLastStamp, STAMP_STATE_BACKGROUND, MainColor, LightGrayColor, rowHeight, isGiftEnabled);

        /// <summary>
        /// In Punch mode the last slot ignores isUsed: it is orange when gifts are enabled,
        /// otherwise the not-used colour. All other slots pick the used or not-used colour.
        /// </summary>
        private ImageView GetStampBackgroundImage(
            CardMode cardMode, bool isUsed, bool isLastStamp, string source, Color usedColor, Color notUsedColor, double rowHeight, bool isGiftEnabled = false)
        {
            var stampColor = 
                cardMode == CardMode.Punch && isLastStamp
                ? isGiftEnabled ? OrangeColor : notUsedColor
                : isUsed ? usedColor : notUsedColor;

            // The image is sized to the full row height, and the −5 margin lets it extend slightly
            // past the cell edges.
            return GetImageView(source, stampColor, -5, rowHeight, rowHeight);
        }

        private View GetLastStampView(CardMode cardMode, string stampImageSource, bool isStampUsed, bool isPreviousStampUsed, int numberOfStamp)
        {
            // In Punch mode the last slot always shows the 24-pixel gift icon, orange once the
            // preceding stamp is used and grey before that.
            if (cardMode == CardMode.Punch)
            {
                return isPreviousStampUsed
                       ? GetImageView(GIFT_IMAGE_SOURCE, OrangeColor, 0, 24, 24)
                       : GetImageView(GIFT_IMAGE_SOURCE, LightGrayColor, 0, 24, 24);
            }

            // Outside Punch mode the last slot behaves like any other stamp.
            return isStampUsed
                   ? GetImageView(stampImageSource, MainColor, 0, 28, 28)
                   : GetStampLabel(numberOfStamp);
        }

        /// <summary>
        /// Shows the slot's number in grey until it is used, then the 28-pixel stamp icon in the
        /// main colour.
        /// </summary>
        private View GetStampView(string stampImageSource, bool isStampUsed, int numberOfStamp)
            => isStampUsed == false
               ? GetStampLabel(numberOfStamp)
               : GetImageView(stampImageSource, MainColor, 0, 28, 28);

        private ImageView GetImageView(string source, Color foreground, double margin = 0, double width = 28, double height = 28)
        {
            var imageView = new ImageView
            {
                Source = source
            };

            imageView.WidthRequest = width;
            imageView.HeightRequest = height;
            imageView.Foreground = foreground;
            imageView.Margin = new Thickness(margin);

            return imageView;
        }

        private CustomLabel GetStampLabel(int stampValue)
            => new CustomLabel { Text = stampValue.ToString(), TextColor = LightGrayColor, FontSizeSP = 14 };
    }
}
