/*
 * Holds the width and stamp-or-spacer role of one card grid column.
 */
using Xamarin.Forms;

namespace LoyaltyApp.Content.PunchCard.CardGrid
{
    public class GridColumnConfig
    {
        public bool IsIcon { get; set; }
        
        public GridLength GridLength { get; set; }
    }
}
