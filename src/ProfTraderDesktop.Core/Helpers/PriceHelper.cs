using System;

namespace ProfTraderDesktop.Core.Helpers
{
    public class PriceHelper
    {
        /// <summary>
        /// Counts the number of decimal places in a <c>decimal</c> number.
        /// </summary>
        /// <param name="priceDepth">The <c>decimal</c> number to count the decimal places from.</param>
        /// <returns>The number of decimal places in the specified <c>decimal</c> number.</returns>
        public static int CountDecimalPlaces(decimal priceDepth)
        {
            var bits = decimal.GetBits(priceDepth);

            // The scale sits in bits 16 to 23 of the fourth element, and it counts trailing zeros:
            // 1.50m gives 2.
            return (byte)(bits[3] >> 16);
        }

        /// <summary>
        /// Rounds a given price to adhere to a specified precision.
        /// </summary>
        /// <param name="price">The price to be rounded.</param>
        /// <param name="precision">The decimal difference index between the two values of the price.</param>
        /// <returns>The price rounded to the precision of the order book.</returns>
        public static decimal RoundPriceToPrecision(decimal price, decimal precision)
        {
            int precisionDecimalCount = CountDecimalPlaces(precision);
            
            // Rounds one place finer than the precision: precision 1 turns 96.54 into 96.5.
            // Math.Round on decimal rounds midpoints to even.
            return Math.Round(price, precisionDecimalCount + 1);
        }
    }
}
