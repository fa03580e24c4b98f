namespace LoyaltyApp.Content.Booking
{
    /// <summary>
    /// One line of a booking's summary.
    /// </summary>
    public class PaymentModel
    {
        public string Name { get; set; }

        public decimal Price { get; set; }

        public decimal Quantity { get; set; }

        public string AmountCurrency { get; set; }

        /// <summary>
        /// How the amount is made up, e.g. "2 x 12.50".
        /// </summary>
        public string Formula => $"{Quantity:0.##} x {Price:N2}";
    }
}
