/*
 * Runs the order book pipeline from the command line. It builds an OrderBookService over a
 * CcxtWrapper whose exchange reads the folder given first, then groups the order book of the given
 * symbol into buckets of the given price depth and prints the ask and bid groups. It then analyses
 * the same grouped book with the optional rounding and diagonal flags and prints the spread,
 * levels and flows. It exits with 2 on too few arguments, 1 when grouping raises an
 * ArgumentException, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using ProfTraderDesktop.Core.Models.OrderBook;
using ProfTraderDesktop.Core.Services;
using ProfTraderDesktop.Core.Services.OrderBook;

namespace OrderBookExample
{
    /// <summary>
    /// Groups and analyses the order book of a symbol read by the ccxt stand-in from a folder.
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: OrderBookExample ORDERBOOK_FOLDER SYMBOL PRICE_DEPTH [ROUND_PRICES_TO_PRECISION] [COMPARE_DIAGONALLY]");
                return 2;
            }

            // The invariant culture makes a dot the decimal separator whatever the machine's
            // locale.
            decimal priceDepth = decimal.Parse(args[2], CultureInfo.InvariantCulture);
            // A missing optional flag counts as false, and && stops before the absent argument is
            // read; bool.Parse takes true or false in any letter case.
            bool roundPricesToPrecision = args.Length > 3 && bool.Parse(args[3]);
            bool compareDiagonally = args.Length > 4 && bool.Parse(args[4]);

            var service = new OrderBookService(new CcxtWrapper(new ccxt.Exchange(args[0])));
            GroupedOrderBookModel grouped;
            try
            {
                grouped = await service.GroupOrders(args[1], priceDepth);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            PrintGroups("Asks", grouped.AskGroups);
            PrintGroups("Bids", grouped.BidGroups);

            OrderBookAnalysis analysis = service.AnalyzeOrderBook(grouped, priceDepth, roundPricesToPrecision, compareDiagonally);
            Console.WriteLine($"Spread: {analysis.Spread}");
            Console.WriteLine($"Supports: {analysis.SupportsString}");
            Console.WriteLine($"Resistances: {analysis.ResistanceString}");
            Console.WriteLine($"Order flow: {analysis.OrderFlowString}");
            Console.WriteLine($"OBI order flow: {analysis.ObiOrderFlowString}");
            return 0;
        }

        private static void PrintGroups(string side, List<OrderBookGroupModel> groups)
        {
            Console.WriteLine($"{side} (key, orders, average price, average quantity, average sum):");
            foreach (OrderBookGroupModel group in groups)
            {
                // The format 0.#### prints up to four decimals and drops trailing zeros, so 105.70
                // prints as 105.7.
                Console.WriteLine($"  {group.Key}  {group.Orders.Count}  {group.AveragePrice:0.####}  {group.AverageQuantity:0.####}  {group.AverageSum:0.####}");
            }
        }
    }
}
