using System;
using System.Collections.Generic;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using Xamarin.Forms;

namespace LoyaltyApp.Content.Base.Controls
{
    /// <summary>
    /// A gender picker that is not data-bound: <see cref="Initialize"/> sets the selection and
    /// the callback that every later change of the selection reaches.
    /// </summary>
    public class LoyaltyGenderPicker : ContentView
    {
        private readonly CustomPicker _Picker = new CustomPicker
        {
            ItemsSource = new List<GenderType> { GenderType.Male, GenderType.Female, GenderType.Other },
            FontSizeSP = 16
        };

        private Action<GenderType> _OnChanged;

        public LoyaltyGenderPicker()
        {
            _Picker.SelectedIndexChanged += (sender, e) => _OnChanged?.Invoke((GenderType)_Picker.SelectedItem);
            Content = _Picker;
        }

        /// <summary>
        /// Selecting the given gender here does not call onChanged.
        /// </summary>
        public void Initialize(GenderType selected, Action<GenderType> onChanged)
        {
            _OnChanged = null;
            _Picker.SelectedItem = selected;
            _OnChanged = onChanged;
        }
    }
}
