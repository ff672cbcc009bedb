using ProfTraderDesktop.Core.Models.OrderBook;
using System.Threading.Tasks;

namespace ProfTraderDesktop.Core.Interfaces
{
    /// <summary>
    /// GroupOrders is asynchronous, while AnalyzeOrderBook is synchronous and works only on a
    /// grouped book it is given. The result of one grouping can therefore be analyzed repeatedly
    /// with different rounding or diagonal settings without grouping again.
    /// </summary>
    public interface IOrderBookService
    {
        /// <summary>
        /// Groups orders in the order book for a specific symbol based on the specified price depth.
        /// </summary>
        /// <param name="symbol">The symbol for which to group the orders.</param>
        /// <param name="priceDepth">The price depth to use for grouping the orders.</param>
        /// <returns>A <see cref="GroupedOrderBookModel"/> representing the grouped order book.</returns>
        Task<GroupedOrderBookModel> GroupOrders(string symbol, decimal priceDepth);

        /// <summary>
        /// Analyzes the structure of an order book to identify key order levels.
        /// </summary>
        /// <param name="groupedOrderBook">The grouped order book containing asks and bids.</param>
        /// <param name="priceDepth">The volatility threshold used to determine order levels.</param>
        /// <param name="roundPricesToPrecision">Indicates whether to round prices based on the precision relative to the priceDepth.</param>
        /// <param name="compareDiagonally">Indicates whether to include best asks and bid order levels based on the priceDepth.</param>
        /// <returns>An analysis result containing resistance and support order levels for asks and bids.</returns>
        OrderBookAnalysis AnalyzeOrderBook(GroupedOrderBookModel groupedOrderBook, decimal priceDepth, bool roundPricesToPrecision, bool compareDiagonally);
    }
}
