using System;
using System.Collections.Generic;

namespace ProfTraderDesktop.Core.Models.OrderBook
{
    /// <summary>
    /// Represents an order book model.
    /// </summary>
    public class OrderBookModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OrderBookModel"/> class.
        /// </summary>
        public OrderBookModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrderBookModel"/> class with the specified raw order book data.
        /// </summary>
        /// <param name="rawOrderBook">The raw order book data.</param>
        public OrderBookModel(Dictionary<string, object> rawOrderBook)
        {
            // A missing key throws KeyNotFoundException. A side that is not a List<object> becomes
            // null, and the foreach in CreateOrderBookEntries then throws.
            var rawBids = rawOrderBook["bids"] as List<object>;
            var rawAsks = rawOrderBook["asks"] as List<object>;

            Symbol = rawOrderBook["symbol"] as string;
            Bids = CreateOrderBookEntries(rawBids);
            Asks = CreateOrderBookEntries(rawAsks);
            // The timestamp records when this model was built; no time is read from the raw data.
            TimestampUtc = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Gets or sets the symbol associated with the order book.
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// Gets or sets the timestamp of the order book in Unix timestamp format (milliseconds).
        /// </summary>
        public long TimestampUtc { get; set; }

        /// <summary>
        /// Gets or sets the ask orders in the order book.
        /// </summary>
        public List<OrderBookEntryModel> Asks { get; set; }

        /// <summary>
        /// Gets or sets the bid orders in the order book.
        /// </summary>
        public List<OrderBookEntryModel> Bids { get; set; }

        /// <summary>
        /// Creates a list of order book entries.
        /// </summary>
        /// <param name="rawOrders">The raw order data.</param>
        /// <returns>A list of order book entries.</returns>
        private List<OrderBookEntryModel> CreateOrderBookEntries(List<object> rawOrders)
        {
            var orderBookEntries = new List<OrderBookEntryModel>();

            // Each level is read as dynamic so it can be indexed whatever its list type. Element 0
            // is the price and element 1 the amount; any further elements are ignored.
            foreach (dynamic rawOrder in rawOrders)
            {
                decimal price = Convert.ToDecimal(rawOrder[0]);
                decimal quantity = Convert.ToDecimal(rawOrder[1]);

                // Entries keep the order of the raw levels, best price first when the source gives
                // them that way.
                orderBookEntries.Add(new OrderBookEntryModel(price, quantity));
            }

            return orderBookEntries;
        }
    }
}
