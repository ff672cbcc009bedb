/*
 * Tests the order book service in two ways. One test writes a depth file to a temporary folder and
 * reads it through the exchange, wrapper and service to check the buckets. The analysis tests hand
 * a fixed grouped book to a service built with a null wrapper. Together they pin spreads, levels
 * and flow strings for every flag combination, imbalance strengths, three other analysis methods
 * and the price helper's rounding.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ProfTraderDesktop.Core.Helpers;
using ProfTraderDesktop.Core.Models.OrderBook;
using ProfTraderDesktop.Core.Services;
using ProfTraderDesktop.Core.Services.OrderBook;
using Xunit;

namespace ProfTraderDesktop.Core.Tests
{
    public class OrderBookServiceTests
    {
        /// <summary>
        /// Five ask groups (best first) and five bid groups (best first): price, average quantity, average sum.
        /// </summary>
        private static GroupedOrderBookModel Book()
        {
            // The key is the price floored to a whole number, as a depth of 1 would give, so
            // 101.23 gets key 101.
            OrderBookGroupModel Group(decimal price, decimal quantity, decimal sum) =>
                new OrderBookGroupModel(decimal.Floor(price), new List<OrderBookEntryModel>(), price, quantity, sum);

            return new GroupedOrderBookModel(
                new List<OrderBookGroupModel> { Group(101.23m, 2, 300), Group(102.34m, 1, 100), Group(103.47m, 4, 100), Group(104.56m, 5, 100), Group(105.67m, 1, 1) },
                new List<OrderBookGroupModel> { Group(99.87m, 1, 100), Group(98.76m, 3, 300), Group(97.62m, 2, 200), Group(96.54m, 5, 50), Group(95.43m, 3, 2) });
        }

        [Fact]
        public async Task GroupOrders_BucketsEachSideByPriceDepthInBookOrder()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            // With depth 10, asks 101.5 and 109.9 share key 100 and 112 gets 110; bids 99.5 and 95
            // share key 90 and 89 gets 80.
            File.WriteAllText(Path.Combine(folder, "BTC_USDT.json"),
                "{\"bids\":[[\"99.5\",\"2\"],[\"95\",\"1\"],[\"89\",\"4\"]],\"asks\":[[\"101.5\",\"1\"],[\"109.9\",\"3\"],[\"112\",\"2\"]]}");
            var service = new OrderBookService(new CcxtWrapper(new ccxt.Exchange(folder)));

            GroupedOrderBookModel grouped = await service.GroupOrders("BTC/USDT", 10);
            // The folder is deleted before the asserts, so a failing assert leaves nothing behind.
            Directory.Delete(folder, true);

            // Keys keep the book's best-first order, ascending for asks and descending for bids.
            Assert.Equal(new[] { 100m, 110m }, grouped.AskGroups.Select(g => g.Key));
            Assert.Equal(new[] { 90m, 80m }, grouped.BidGroups.Select(g => g.Key));
            OrderBookGroupModel ask = grouped.AskGroups[0];
            Assert.Equal(new[] { 101.5m, 109.9m }, ask.Orders.Select(o => o.Price));
            // The asserted averages are (101.5 + 109.9) / 2 = 105.7 and (1 + 3) / 2 = 2. The sum
            // average equals price times quantity averaged: (101.5 + 329.7) / 2 = 215.6.
            Assert.Equal((105.7m, 2m, 215.6m), (ask.AveragePrice, ask.AverageQuantity, ask.AverageSum));
            OrderBookGroupModel bid = grouped.BidGroups[0];
            // (99.5 + 95) / 2 = 97.25, (2 + 1) / 2 = 1.5, and (199 + 95) / 2 = 147.
            Assert.Equal((97.25m, 1.5m, 147m), (bid.AveragePrice, bid.AverageQuantity, bid.AverageSum));
        }

        /// <summary>
        /// Rounding rows expect their unrounded rows' prices cut to one decimal place, because
        /// depth 1 has no decimal places and rounding goes one place finer. The diagonal flag
        /// changes which groups become supports and resistances.
        /// </summary>
        [Theory]
        [InlineData(false, false, "99.87,96.54", "102.34,103.47,105.67", "99.87,102.34,103.47,96.54,105.67", "99.87,102.34,97.62,105.67")]
        [InlineData(true, false, "99.9,96.5", "102.3,103.5,105.7", "99.9,102.3,103.5,96.5,105.7", "99.9,102.3,97.6,105.7")]
        [InlineData(false, true, "96.54,95.43", "102.34", "102.34,96.54,95.43", "101.23,102.34,103.47,95.43")]
        [InlineData(true, true, "96.5,95.4", "102.3", "102.3,96.5,95.4", "101.2,102.3,103.5,95.4")]
        public void AnalyzeOrderBook_FindsLevelsAndFlows(bool roundPricesToPrecision, bool compareDiagonally,
                                                        string supports, string resistances, string orderFlow, string obiOrderFlow)
        {
            var service = new OrderBookService(null);

            OrderBookAnalysis analysis = service.AnalyzeOrderBook(Book(), 1, roundPricesToPrecision, compareDiagonally);

            // 101.23 − 99.87 = 1.36, the best ask less the best bid, for every flag combination.
            Assert.Equal(1.36m, analysis.Spread);
            Assert.Equal(supports, analysis.SupportsString);
            Assert.Equal(resistances, analysis.ResistanceString);
            Assert.Equal(orderFlow, analysis.OrderFlowString);
            Assert.Equal(obiOrderFlow, analysis.ObiOrderFlowString);
            // Every level must carry the type of the list it sits in.
            Assert.All(analysis.SupportLevels, l => Assert.Equal(OrderLevelType.Support, l.LevelType));
            Assert.All(analysis.ResistanceLevels, l => Assert.Equal(OrderLevelType.Resistance, l.LevelType));
        }

        [Fact]
        public void AnalyzeOrderBook_ObiLevelCarriesImbalanceAsStrength()
        {
            OrderBookAnalysis analysis = new OrderBookService(null).AnalyzeOrderBook(Book(), 1, false, false);

            // The first level is a support with negative strength and the second a resistance with
            // positive strength. The third argument compares doubles to ten decimal places.
            OrderLevelModel first = analysis.ObiOrderFlow[0];
            Assert.Equal(OrderLevelType.Support, first.LevelType);
            Assert.Equal(-1.0 / 3, first.Strength, 10);
            Assert.Equal(OrderLevelType.Resistance, analysis.ObiOrderFlow[1].LevelType);
            Assert.Equal(0.5, analysis.ObiOrderFlow[1].Strength, 10);
        }

        [Fact]
        public void OlderAnalyzeVariants_RunOnTheSameBook()
        {
            var service = new OrderBookService(null);

            // All three methods get the same book at depth 1 without rounding. The two underscored
            // ones report no resistances.
            OrderBookAnalysis sortedAsks = service.AnalyzeOrderBook__(Book(), 1, false);
            Assert.Equal("105.67,104.56,103.47,96.54,95.43", sortedAsks.SupportsString);
            Assert.Equal("98.76,97.62,102.34,101.23", sortedAsks.ObiOrderFlowString);
            Assert.Equal(string.Empty, sortedAsks.ResistanceString);

            OrderBookAnalysis allSupports = service.AnalyzeOrderBook___(Book(), 1, false);
            Assert.Equal("99.87,102.34,103.47,96.54,105.67", allSupports.SupportsString);
            Assert.Equal(string.Empty, allSupports.ResistanceString);

            // AnalyzeOrderBookOld yields the same supports, resistances and spread as the first
            // theory row.
            OrderBookAnalysis old = service.AnalyzeOrderBookOld(Book(), 1, false);
            Assert.Equal("99.87,96.54", old.SupportsString);
            Assert.Equal("102.34,103.47,105.67", old.ResistanceString);
            Assert.Equal(1.36m, old.Spread);
        }

        [Fact]
        public void PriceHelper_CountsDecimalPlacesAndRoundsOnePlaceFinerThanPrecision()
        {
            // The count comes from the decimal's scale, so 1.50m keeps its trailing zero and
            // counts 2 places.
            Assert.Equal(2, PriceHelper.CountDecimalPlaces(0.01m));
            Assert.Equal(0, PriceHelper.CountDecimalPlaces(10m));
            Assert.Equal(2, PriceHelper.CountDecimalPlaces(1.50m));

            // Precision 1 has 0 places, so 96.54 rounds to 1 place, giving 96.5. Precision 0.01
            // has 2 places, so 96.5432 rounds to 3, giving 96.543.
            Assert.Equal(96.5m, PriceHelper.RoundPriceToPrecision(96.54m, 1m));
            Assert.Equal(96.543m, PriceHelper.RoundPriceToPrecision(96.5432m, 0.01m));
        }
    }
}
