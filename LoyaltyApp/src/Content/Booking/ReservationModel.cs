using System;
using System.Collections.Generic;
using System.IO;
using LoyaltyApp.Infrastructure.Barcodes;
using MelreVio.App.Content.ViewModels;
using TinyIoC;
using Xamarin.Forms;

namespace LoyaltyApp.Content.Booking
{
    /// <summary>
    /// One booking of the member, as the bookings list, the booking page and the summary show it.
    /// </summary>
    public class ReservationModel : PropertyChangedBase
    {
        private bool _IsCheckedIn;

        #region Public properties

        public int Id { get; set; }

        public DateTime Date { get; set; }

        public string DateString => Date.ToString("D");

        /// <summary>
        /// Set after a check-in or a payment that checks in; the pages follow it.
        /// </summary>
        public bool IsCheckedIn
        {
            get => _IsCheckedIn;
            set => SetField(ref _IsCheckedIn, value);
        }

        public bool IsPaid { get; set; }

        public bool HasTotal { get; set; }

        public string TotalAmountCurrency { get; set; }

        /// <summary>
        /// Players one lane takes; 0 when the server does not say.
        /// </summary>
        public int PlayerCountPerLane { get; set; }

        public List<SubReservationModel> SubReservations { get; set; }

        public string QRCode { get; set; }

        /// <summary>
        /// The QR code of <see cref="QRCode"/>, drawn when the image loads; none without a code.
        /// </summary>
        public ImageSource BarcodeImageSource => string.IsNullOrEmpty(QRCode) ? null : ImageSource.FromStream(() => TinyIoCContainer.Current.Resolve<IBarcodeService>().GenerateBarcode(QRCode, 300, 300, 0));

        #endregion
    }
}
