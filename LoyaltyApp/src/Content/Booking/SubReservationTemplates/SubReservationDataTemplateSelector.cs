using Xamarin.Forms;

namespace LoyaltyApp.Content.Booking.SubReservationTemplates
{
    /// <summary>
    /// Chooses the row template for each sub-reservation: check-in rows get their own template,
    /// every other type falls back to the regular one.
    /// </summary>
    public class SubReservationDataTemplateSelector : DataTemplateSelector
    {
        #region Public properties

        public DataTemplate RegularSubReservationTemplate { get; set; }

        public DataTemplate CheckinTemplate { get; set; }

        #endregion

        #region Constructors

        public SubReservationDataTemplateSelector()
        {
            RegularSubReservationTemplate = new DataTemplate(typeof(RegularSubReservationTemplate));

            CheckinTemplate = new DataTemplate(typeof(CheckinTemplate));
        }

        #endregion

        #region Overrides

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            SubReservationModel reservation = item as SubReservationModel;

            // The item must be a SubReservationModel; any other item, or null, makes the as-cast
            // yield null and this line throws.
            switch (reservation.SubReservationType)
            {
                default:
                    return RegularSubReservationTemplate;

                case SubReservationType.Checkin:
                    return CheckinTemplate;
            }
        }

        #endregion
    }
}
