/*
 * Builds one white, size-14 message from a list of text pieces and shows it in the popup's label.
 * Pieces that carry an Action become underlined tappable links, which close the popup and then run
 * that action.
 */
using MelreVio.App.Content.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Base.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorPopup
    {
        public ErrorPopup(List<ErrorLabelModel> labels)
        {
            InitializeComponent();

            var formattedString = new FormattedString();
            for (int i = 0; i < labels.Count; i++)
            {
                // Declared inside the loop body, so each tap command captures its own piece rather
                // than the last one.
                var item = labels[i];
                
                // A single space goes before every piece but the first, so three pieces give text,
                // space, text, space, text.
                if(i > 0)
                {
                    formattedString.Spans.Add(new Span()
                        {
                            Text = " ",
                            FontSize = 14
                        });
                }
                
                var span = new Span()
                {
                    FontSize = 14,
                    TextColor = Color.White,
                    Text = item.Text
                };

                if(item.Action != null)
                {
                    span.TextDecorations = TextDecorations.Underline;
                    span.GestureRecognizers.Add(new TapGestureRecognizer() 
                    { 
                        Command = new Command(
                        async () =>
                        {
                            // The pop is awaited before the action runs, so the action works on
                            // the page beneath the popup.
                            await Application.Current.MainPage.Navigation.PopPopupAsync(true);
                            item.Action.Invoke();
                        })
                    });
                }

                formattedString.Spans.Add(span);
            }

            // An empty list leaves the label with an empty formatted text.
            label.FormattedText = formattedString;
        }        
    }

    public class ErrorLabelModel : ContentPageViewModelBase
    {
        public Action Action { get; set; }
        public string Text { get; set; }
    }
}
