/*
 * Supplies the card grid's header and row images, heights and margin; the grid generator
 * overwrites RowHeight.
 */
namespace LoyaltyApp.Content.PunchCard.CardGrid
{
    public class GridRowConfig
    {
        public string ZeroRowImageSource { get; set; }
        public string RowImageSource { get; set; }
        public double ZeroRowHeight { get; set; }
        public double RowHeight { get; set; }
        public double BackgroundBoxMargin { get; set; }
    }
}
