/*
 * Describes one main-menu entry: the page type it opens, its title, its icon, its visibility and
 * login flags, its sort order, and a selection flag.
 */
using System;
using MelreVio.App.Content.ViewModels;

namespace LoyaltyApp.Content.Main
{
    public class MainPageMenuItem : PropertyChangedBase
    {
        private bool _IsSelected;

        public Guid Identifier { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
        public Type TargetType { get; set; }
        public bool HasSeparator { get; set; }
        public bool ShouldBeVisible { get; set; }
        public bool AllowAnonymous { get; set; }
        public int Order { get; set; }

        public bool IsSelected
        {
            get => _IsSelected;
            // Only IsSelected goes through the base class's SetField. The other properties are
            // plain auto-properties, so later changes to them raise nothing from this class.
            set => SetField(ref _IsSelected, value);
        }
    }
}
