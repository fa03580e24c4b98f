/*
 * Backs a booking summary page for one reservation, which the constructor receives and both paths
 * below share. Initialize asks the reservations service for that reservation's summary and fills
 * the bound total, date and payment lines. The pay command moves on to the payment page for the
 * same reservation. The session's department formats every amount as currency. The three display
 * properties stay null until Initialize fills them.
 */
using LoyaltyApp.Infrastructure.Services;
using LoyaltyApp.Infrastructure.Services.Booking;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.IOC;
using LoyaltyApp.Localization;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LoyaltyApp.Content.Booking;

public class SummaryPageViewModel : MelreVio.App.Content.ViewModels.ContentPageViewModelBase
{
    #region private fields

    private ISessionData _SessionData;
    private ReservationModel _Reservation;

    private string _TotalPriceCurrency;
    private string _DateString;
    private ObservableCollection<PaymentModel> _Payments;

    #endregion private fields

    #region Constructors

    public SummaryPageViewModel(ReservationModel reservation)
    {
        _Reservation = reservation;
        _SessionData = TinyIoC.TinyIoCContainer.Current.Resolve<ISessionData>();
    }

    #endregion Constructors

    #region public members

    public async Task Initialize()
    {
        WorkStart(ResourceStrings.SummaryPage_LoadingSummary);

        var result = await TinyIoC.TinyIoCContainer.Current.Resolve<IReservationsService>().GetSummary(_Reservation.Id);

        // A null result or null Content takes the error branch, leaving earlier values untouched.
        if (result?.Content != null)
        {
            var data = result.Content;
            TotalPriceCurrency = _SessionData.Department.ToCurrency(data.TotalPrice);
            // The date comes from the reservation passed in, not from the summary.
            DateString = _Reservation.DateString;
            // Each line's amount is price times quantity: price 4.50 and quantity 3 give 13.50
            // before formatting.
            Payments = new ObservableCollection<PaymentModel>(data.LoyaltyReservationPayments.Select(x =>
                                            new PaymentModel
                                            {
                                                Name = x.Name,
                                                Price = x.Price,
                                                Quantity = x.Quantity,
                                                AmountCurrency = _SessionData.Department.ToCurrency(x.Price * x.Quantity)
                                            }).ToList());
        }
        else
        {
            ShowErrorToast(ResourceStrings.SummaryPage_LoadingFailed);
        }

        // Reached on both branches, closing the WorkStart call above.
        WorkEnded(null);
    }


    /// <summary>
    /// Every read builds a new Command instance.
    /// </summary>
    public ICommand PayCommand => new Command(OnPayCommand);

    public string TotalPriceCurrency { get => _TotalPriceCurrency; set => SetField(ref _TotalPriceCurrency, value); }
    public string DateString { get => _DateString; set => SetField(ref _DateString, value); }
    public ObservableCollection<PaymentModel> Payments { get => _Payments; set => SetField(ref _Payments, value); }

    #endregion public members

    #region private members

    private void OnPayCommand()
    {
        // Pushes onto the navigation stack of the application's current main page.
        AppNavigation.Navigate(Application.Current.MainPage.Navigation, new PaymentPage(_Reservation));
    }

    #endregion private members
}
