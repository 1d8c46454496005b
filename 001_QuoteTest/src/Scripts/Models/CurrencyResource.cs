/*
 * Tracks a currency balance alongside a separate reservation that lowers only the available
 * figure, e.g. Amount 100 with 30 reserved gives AmountWithReservation 70.
 */
using Xamarin.Essentials;

namespace QuoteTest.Scripts.Models {
    public class CurrencyResource {
        private long reservation = 0;

        public long Amount { get; private set; }

        /// <summary>
        /// Neither value is bounded here, so this can go negative.
        /// </summary>
        public long AmountWithReservation => Amount - reservation;
        public CurrencyResource(long amount = 0) {
            Amount = amount;
        }

        public void Add(long diff) {
            Amount += diff;
        }

        public void Remove(long diff) {
            Amount -= diff;
        }

        public void AddReservation(long reservation) {
            this.reservation += reservation;
        }

        public void RemoveReservation(long reservation) {
            this.reservation -= reservation;
        }
    }

}
