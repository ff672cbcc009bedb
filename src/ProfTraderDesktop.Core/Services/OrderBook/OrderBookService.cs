/*
 * Fetches an order book through the wrapper, buckets asks and bids with the helper, and turns the
 * buckets into levels. GroupOrders must run first; its GroupedOrderBookModel is the input for
 * every analysis method, which share no state. Each analysis pairs ask and bid groups by index and
 * compares each pair twice. Quantities set the imbalance stream, and sums set the support and
 * resistance levels. The methods differ in ask ordering, pairing offset and the lists levels go
 * into. All of them build levels through CreateOrderLevel or matching inline code, and finish with
 * the spread between the lowest ask and the highest bid average price.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ProfTraderDesktop.Core.Helpers;
using ProfTraderDesktop.Core.Interfaces;
using ProfTraderDesktop.Core.Models.OrderBook;

namespace ProfTraderDesktop.Core.Services.OrderBook
{
    public class OrderBookService : IOrderBookService
    {
        /// <summary>
        /// Created by the service itself, while the wrapper comes from the caller; neither is
        /// replaced after construction.
        /// </summary>
        private readonly OrderBookHelper _helper;
        private readonly CcxtWrapper _ccxtWrapper;

        public OrderBookService(CcxtWrapper wrapper)
        {
            _helper = new OrderBookHelper();
            _ccxtWrapper = wrapper;
        }

        /// <summary>
        /// Asks and bids are grouped and processed separately with the same priceDepth, so the two
        /// result lists need not have equal lengths; the analysis methods allow for that by pairing
        /// only up to the shorter one.
        /// </summary>
        public async Task<GroupedOrderBookModel> GroupOrders(string symbol, decimal priceDepth)
        {
            // The value 1000 is passed as the second argument to the wrapper's FetchOrderBook call
            // for every symbol.
            OrderBookModel orderBook = await _ccxtWrapper.FetchOrderBook(symbol, 1000);
            var groupedAsks = _helper.GroupByPricePrecision(orderBook.Asks, priceDepth);
            var groupedBids = _helper.GroupByPricePrecision(orderBook.Bids, priceDepth);

            var processedAsks = _helper.ProcessGroup(groupedAsks);
            var processedBids = _helper.ProcessGroup(groupedBids);
            return new GroupedOrderBookModel(processedAsks, processedBids);
        }

        /// <summary>
        /// Differs from the other analysis methods by reordering asks before pairing and by
        /// computing levels inline instead of through CreateOrderLevel.
        /// </summary>
        public OrderBookAnalysis AnalyzeOrderBook__(GroupedOrderBookModel groupedOrderBook,
                                                   decimal priceDepth,
                                                   bool roundPricesToPrecision)
        {
            List<OrderBookGroupModel> processedAsks = groupedOrderBook.AskGroups;
            List<OrderBookGroupModel> processedBids = groupedOrderBook.BidGroups;

            List<OrderLevelModel> asksOrderLevels = new List<OrderLevelModel>();
            List<OrderLevelModel> bidsOrderLevels = new List<OrderLevelModel>();
            List<OrderLevelModel> orderFlow = new List<OrderLevelModel>();
            List<OrderLevelModel> obiflow = new List<OrderLevelModel>();

            // Asks are paired in descending AveragePrice order, while bids keep the order they
            // arrive in, so index i matches the i-th highest ask with the i-th bid group.
            var sortedAsks = processedAsks.OrderByDescending(a => a.AveragePrice).ToList();

            // Pairs stop at the shorter list; with 7 ask groups and 5 bid groups only indices 0 to
            // 4 are compared and the last two asks are ignored.
            int pairCount = sortedAsks.Count < processedBids.Count
                                        ? sortedAsks.Count
                                        : processedBids.Count;

            for (int i = 0; i < pairCount; i++)
            {
                OrderBookGroupModel askOrder = sortedAsks[i];
                OrderBookGroupModel bidOrder = processedBids[i];

                decimal sumDiff = askOrder.AverageSum - bidOrder.AverageSum;
                // Order book imbalance, computed in decimal and then cast to double, lies between
                // -1 and 1 for non-negative quantities; bid 30 against ask 10 gives (30 - 10) / 40
                // = 0.5. If both quantities are zero the decimal division throws
                // DivideByZeroException.
                double obi = (double)((bidOrder.AverageQuantity - askOrder.AverageQuantity) / (bidOrder.AverageQuantity + askOrder.AverageQuantity));

                // A negative imbalance records the bid group as support and a positive one the ask
                // group as resistance, keeping the imbalance value; exactly zero adds nothing to
                // the imbalance list.
                if (obi < 0)
                {
                    decimal orderLevel = PriceHelper.RoundPriceToPrecision(bidOrder.AveragePrice, priceDepth);
                    decimal price = roundPricesToPrecision ? orderLevel : bidOrder.AveragePrice;
                    decimal quantity = PriceHelper.RoundPriceToPrecision(bidOrder.AverageQuantity, priceDepth);
                    decimal sum = PriceHelper.RoundPriceToPrecision(bidOrder.AverageSum, priceDepth);
                    obiflow.Add(new OrderLevelModel(price, quantity, sum, obi, OrderLevelType.Support));
                }
                else if (obi > 0)
                {
                    decimal orderLevel = PriceHelper.RoundPriceToPrecision(askOrder.AveragePrice, priceDepth);
                    decimal price = roundPricesToPrecision ? orderLevel : askOrder.AveragePrice;
                    decimal quantity = PriceHelper.RoundPriceToPrecision(askOrder.AverageQuantity, priceDepth);
                    decimal sum = PriceHelper.RoundPriceToPrecision(askOrder.AverageSum, priceDepth);
                    obiflow.Add(new OrderLevelModel(price, quantity, sum, obi, OrderLevelType.Resistance));
                }

                // Compares the two groups' sums: a larger ask sum records the bid group as support
                // and a larger bid sum records the ask group as resistance. Levels from this
                // branch carry 0 as their imbalance, and equal sums add nothing.
                if (sumDiff > 0)
                {
                    decimal orderLevel = PriceHelper.RoundPriceToPrecision(bidOrder.AveragePrice, priceDepth);
                    decimal price = roundPricesToPrecision ? orderLevel : bidOrder.AveragePrice;
                    decimal quantity = PriceHelper.RoundPriceToPrecision(bidOrder.AverageQuantity, priceDepth);
                    decimal sum = PriceHelper.RoundPriceToPrecision(bidOrder.AverageSum, priceDepth);
                    OrderLevelModel orderLevelModel = new OrderLevelModel(price, quantity, sum, 0, OrderLevelType.Support);
                    asksOrderLevels.Add(orderLevelModel);
                    orderFlow.Add(orderLevelModel);
                }
                else if (sumDiff < 0)
                {
                    decimal orderLevel = PriceHelper.RoundPriceToPrecision(askOrder.AveragePrice, priceDepth);
                    decimal price = roundPricesToPrecision ? orderLevel : askOrder.AveragePrice;
                    decimal quantity = PriceHelper.RoundPriceToPrecision(askOrder.AverageQuantity, priceDepth);
                    decimal sum = PriceHelper.RoundPriceToPrecision(askOrder.AverageSum, priceDepth);
                    OrderLevelModel orderLevelModel = new OrderLevelModel(price, quantity, sum, 0, OrderLevelType.Resistance);
                    asksOrderLevels.Add(orderLevelModel);
                    orderFlow.Add(orderLevelModel);
                }
            }

            // Min and Max throw InvalidOperationException when either group list is empty, so an
            // empty side of the book fails here even though the loop above simply does not run.
            decimal minAsksPrice = sortedAsks.Min(o => o.AveragePrice);
            decimal maxBidsPrice = processedBids.Max(o => o.AveragePrice);

            // Kept unrounded: a lowest ask average of 101.5 and a highest bid average of 100.0
            // give a spread of 1.5.
            decimal spreadUnrounded = (minAsksPrice - maxBidsPrice);
            return new OrderBookAnalysis(spreadUnrounded, asksOrderLevels, bidsOrderLevels, orderFlow, obiflow);
        }

        /// <summary>
        /// Pairs ask and bid groups in the order they arrive, with no reordering, and builds each
        /// level through CreateOrderLevel.
        /// </summary>
        public OrderBookAnalysis AnalyzeOrderBook___(GroupedOrderBookModel groupedOrderBook,
                                                decimal priceDepth,
                                                bool roundPricesToPrecision)
        {
            List<OrderBookGroupModel> processedAsks = groupedOrderBook.AskGroups;
            List<OrderBookGroupModel> processedBids = groupedOrderBook.BidGroups;

            List<OrderLevelModel> supportLevels = new List<OrderLevelModel>();
            List<OrderLevelModel> resistanceLevels = new List<OrderLevelModel>();
            List<OrderLevelModel> orderFlow = new List<OrderLevelModel>();
            List<OrderLevelModel> obiflow = new List<OrderLevelModel>();

            int pairCount = processedAsks.Count < processedBids.Count
                                        ? processedAsks.Count
                                        : processedBids.Count;

            for (int i = 0; i < pairCount; i++)
            {
                OrderBookGroupModel askOrder = processedAsks[i];
                OrderBookGroupModel bidOrder = processedBids[i];

                decimal sumDiff = askOrder.AverageSum - bidOrder.AverageSum;
                // Same imbalance as elsewhere, with the same DivideByZeroException when both
                // quantities are zero.
                double obi = (double)((bidOrder.AverageQuantity - askOrder.AverageQuantity) / (bidOrder.AverageQuantity + askOrder.AverageQuantity));


                if (obi < 0)
                {
                    OrderLevelModel orderLevelSupport = CreateOrderLevel(bidOrder, obi, OrderLevelType.Support, priceDepth, roundPricesToPrecision);
                    obiflow.Add(orderLevelSupport);
                }
                else if (obi > 0)
                {
                    OrderLevelModel orderLevelResistance = CreateOrderLevel(askOrder, obi, OrderLevelType.Resistance, priceDepth, roundPricesToPrecision);
                    obiflow.Add(orderLevelResistance);
                }

                if (sumDiff > 0)
                {
                    OrderLevelModel orderLevelSupport = CreateOrderLevel(bidOrder, 0, OrderLevelType.Support, priceDepth, roundPricesToPrecision);
                    supportLevels.Add(orderLevelSupport);
                    orderFlow.Add(orderLevelSupport);
                }
                else if (sumDiff < 0)
                {
                    OrderLevelModel orderLevelResistance = CreateOrderLevel(askOrder, 0, OrderLevelType.Resistance, priceDepth, roundPricesToPrecision);
                    supportLevels.Add(orderLevelResistance);
                    orderFlow.Add(orderLevelResistance);
                }
            }

            decimal minAsksPrice = processedAsks.Min(o => o.AveragePrice);
            decimal maxBidsPrice = processedBids.Max(o => o.AveragePrice);

            decimal spreadUnrounded = (minAsksPrice - maxBidsPrice);
            return new OrderBookAnalysis(spreadUnrounded, supportLevels, resistanceLevels, orderFlow, obiflow);
        }
        /// <summary>
        /// Pairs groups index by index in arrival order; support levels come from bid groups and
        /// resistance levels from ask groups, and each also goes into the combined order flow in
        /// loop order.
        /// </summary>
        public OrderBookAnalysis AnalyzeOrderBookOld(GroupedOrderBookModel groupedOrderBook,
                                                  decimal priceDepth,
                                                  bool roundPricesToPrecision)
        {
            List<OrderBookGroupModel> processedAsks = groupedOrderBook.AskGroups;
            List<OrderBookGroupModel> processedBids = groupedOrderBook.BidGroups;

            List<OrderLevelModel> supportLevels = new List<OrderLevelModel>();
            List<OrderLevelModel> resistanceLevels = new List<OrderLevelModel>();
            List<OrderLevelModel> orderFlow = new List<OrderLevelModel>();
            List<OrderLevelModel> obiflow = new List<OrderLevelModel>();

            int pairCount = processedAsks.Count < processedBids.Count
                                        ? processedAsks.Count
                                        : processedBids.Count;

            for (int i = 0; i < pairCount; i++)
            {
                OrderBookGroupModel askOrder = processedAsks[i];
                OrderBookGroupModel bidOrder = processedBids[i];

                decimal sumDiff = askOrder.AverageSum - bidOrder.AverageSum;
                double obi = (double)((bidOrder.AverageQuantity - askOrder.AverageQuantity) / (bidOrder.AverageQuantity + askOrder.AverageQuantity));

                if (obi < 0) 
                {
                    OrderLevelModel orderLevelSupport = CreateOrderLevel(bidOrder, obi, OrderLevelType.Support, priceDepth, roundPricesToPrecision);
                    obiflow.Add(orderLevelSupport);
                }
                else if (obi > 0) 
                {
                    OrderLevelModel orderLevelResistance = CreateOrderLevel(askOrder, obi, OrderLevelType.Resistance, priceDepth, roundPricesToPrecision);
                    obiflow.Add(orderLevelResistance);
                }

                if (sumDiff > 0)
                {
                    OrderLevelModel orderLevelSupport = CreateOrderLevel(bidOrder, 0, OrderLevelType.Support, priceDepth, roundPricesToPrecision);
                    supportLevels.Add(orderLevelSupport);
                    orderFlow.Add(orderLevelSupport);
                }
                else if (sumDiff < 0)
                {
                    OrderLevelModel orderLevelResistance = CreateOrderLevel(askOrder, 0, OrderLevelType.Resistance, priceDepth, roundPricesToPrecision);
                    resistanceLevels.Add(orderLevelResistance);
                    orderFlow.Add(orderLevelResistance);
                }
            }

            decimal minAsksPrice = processedAsks.Min(o => o.AveragePrice);
            decimal maxBidsPrice = processedBids.Max(o => o.AveragePrice);

            decimal spreadUnrounded = (minAsksPrice - maxBidsPrice);
           return new OrderBookAnalysis(spreadUnrounded, supportLevels, resistanceLevels, orderFlow, obiflow);
        }
        /// <summary>
        /// Adds an optional one-step offset to the pairing: with compareDiagonally false it matches
        /// ask i with bid i, and with true it matches ask i with bid i + 1.
        /// </summary>
        public OrderBookAnalysis AnalyzeOrderBook(GroupedOrderBookModel groupedOrderBook,
                                          decimal priceDepth,
                                          bool roundPricesToPrecision, 
                                          bool compareDiagonally )
        {
            List<OrderBookGroupModel> processedAsks = groupedOrderBook.AskGroups;
            List<OrderBookGroupModel> processedBids = groupedOrderBook.BidGroups;

            List<OrderLevelModel> supportLevels = new List<OrderLevelModel>();
            List<OrderLevelModel> resistanceLevels = new List<OrderLevelModel>();
            List<OrderLevelModel> orderFlow = new List<OrderLevelModel>();
            List<OrderLevelModel> obiflow = new List<OrderLevelModel>();

            int pairCount = processedAsks.Count < processedBids.Count
                                        ? processedAsks.Count
                                        : processedBids.Count;

           bool startFromSecond = compareDiagonally;
           // The offset reads one index further into the bids, so one fewer pair fits; with 5 asks
           // and 4 bids pairCount drops from 4 to 3, pairing ask 0 with bid 1, ask 1 with bid 2
           // and ask 2 with bid 3. The last ask group used is then index 2, and bid 0 is never
           // compared.
           pairCount = compareDiagonally ? pairCount - 1 : pairCount;
           for (int i = 0; i < pairCount; i++)
                                        
            {
                // With no offset, a pairCount of 0 becomes -1 under compareDiagonally, so the loop
                // is skipped and the Min call below then throws on the empty list.
                int secondOrderIndex = startFromSecond ? i+1 : i;
                OrderBookGroupModel askOrder = processedAsks[i];
                OrderBookGroupModel bidOrder = processedBids[secondOrderIndex];

                decimal sumDiff = askOrder.AverageSum - bidOrder.AverageSum;
                // Uses the offset pair, so the imbalance compares quantities of groups at
                // neighbouring indices rather than equal ones.
                double obi = (double)((bidOrder.AverageQuantity - askOrder.AverageQuantity) / (bidOrder.AverageQuantity + askOrder.AverageQuantity));

                if (obi < 0)
                {
                    OrderLevelModel orderLevelSupport = CreateOrderLevel(bidOrder, obi, OrderLevelType.Support, priceDepth, roundPricesToPrecision);
                    obiflow.Add(orderLevelSupport);
                }
                else if (obi > 0)
                {
                    OrderLevelModel orderLevelResistance = CreateOrderLevel(askOrder, obi, OrderLevelType.Resistance, priceDepth, roundPricesToPrecision);
                    obiflow.Add(orderLevelResistance);
                }

                if (sumDiff > 0)
                {
                    OrderLevelModel orderLevelSupport = CreateOrderLevel(bidOrder, 0, OrderLevelType.Support, priceDepth, roundPricesToPrecision);
                    supportLevels.Add(orderLevelSupport);
                    orderFlow.Add(orderLevelSupport);
                }
                else if (sumDiff < 0)
                {
                    OrderLevelModel orderLevelResistance = CreateOrderLevel(askOrder, 0, OrderLevelType.Resistance, priceDepth, roundPricesToPrecision);
                    resistanceLevels.Add(orderLevelResistance);
                    orderFlow.Add(orderLevelResistance);
                }
            }

            // Spread is taken over every group, not only the paired ones, so unpaired trailing
            // groups and the skipped first bid still count here.
            decimal minAsksPrice = processedAsks.Min(o => o.AveragePrice);
            decimal maxBidsPrice = processedBids.Max(o => o.AveragePrice);

            decimal spreadUnrounded = (minAsksPrice - maxBidsPrice);
            return new OrderBookAnalysis(spreadUnrounded, supportLevels, resistanceLevels, orderFlow, obiflow);
        }

        /// <summary>
        /// Builds one level from a single group, so the side, imbalance and type are chosen
        /// entirely by the caller. Quantity and sum always pass through
        /// PriceHelper.RoundPriceToPrecision with priceDepth, whatever the flag says.
        /// </summary>
        private OrderLevelModel CreateOrderLevel(OrderBookGroupModel orderGroup, double obi, OrderLevelType levelType, decimal priceDepth, bool roundPricesToPrecision)
        {
            decimal orderLevel = PriceHelper.RoundPriceToPrecision(orderGroup.AveragePrice, priceDepth);
            // Only the price depends on roundPricesToPrecision: true takes the value returned by
            // RoundPriceToPrecision, false keeps the group's raw AveragePrice.
            decimal price = roundPricesToPrecision ? orderLevel : orderGroup.AveragePrice;
            decimal quantity = PriceHelper.RoundPriceToPrecision(orderGroup.AverageQuantity, priceDepth);
            decimal sum = PriceHelper.RoundPriceToPrecision(orderGroup.AverageSum, priceDepth);

            return new OrderLevelModel(price, quantity, sum, obi, levelType);
        }

    }
}
