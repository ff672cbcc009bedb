using System.Collections.Generic;
using System.Threading.Tasks;
using ProfTraderDesktop.Core.Models.OrderBook;

namespace ProfTraderDesktop.Core.Services
{
    /// <summary>
    /// Fetches order books from an exchange through ccxt.
    /// </summary>
    public class CcxtWrapper
    {
        private readonly ccxt.Exchange _exchange;

        /// <summary>
        /// Initializes a new instance of the <see cref="CcxtWrapper"/> class.
        /// </summary>
        /// <param name="exchange">The ccxt exchange to fetch order books from.</param>
        public CcxtWrapper(ccxt.Exchange exchange)
        {
            _exchange = exchange;
        }

        /// <summary>
        /// Fetches the order book of a symbol.
        /// </summary>
        /// <param name="symbol">The symbol, such as BTC/USDT.</param>
        /// <param name="limit">The most price levels a side.</param>
        /// <returns>The order book.</returns>
        public async Task<OrderBookModel> FetchOrderBook(string symbol, int limit)
        {
            // The limit caps the number of price levels on each side.
            var rawOrderBook = await _exchange.fetchOrderBook(symbol, limit);

            // The cast throws InvalidCastException if the exchange returns anything other than a
            // Dictionary<string, object>.
            return new OrderBookModel((Dictionary<string, object>)rawOrderBook);
        }
    }
}
