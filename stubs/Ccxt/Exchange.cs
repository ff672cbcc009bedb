// Stand-in for the ccxt library and the exchange it talks to, neither of which can be had here:
// Exchange reads an order book from a JSON file in a folder, BTC/USDT from BTC_USDT.json, written like
// an exchange's depth answer: {"bids":[["price","amount"],...],"asks":[...]}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace ccxt
{
    public class Exchange
    {
        private readonly string _orderBookFolder;

        /// <summary>
        /// Initializes a new instance of the <see cref="Exchange"/> class.
        /// </summary>
        /// <param name="orderBookFolder">The folder that holds one JSON order book a symbol.</param>
        public Exchange(string orderBookFolder)
        {
            _orderBookFolder = orderBookFolder;
        }

        /// <summary>
        /// Reads the raw order book of a symbol: "symbol", and "bids" and "asks" as lists of [price, amount] lists, best price first.
        /// </summary>
        /// <param name="symbol">The symbol, such as BTC/USDT.</param>
        /// <param name="limit">The most price levels a side.</param>
        /// <returns>The raw order book, a <c>Dictionary&lt;string, object&gt;</c>.</returns>
        public async Task<object> fetchOrderBook(string symbol, int limit)
        {
            string path = Path.Combine(_orderBookFolder, symbol.Replace('/', '_') + ".json");
            if (!File.Exists(path))
            {
                throw new ArgumentException($"Unknown symbol {symbol}: no order book at {path}");
            }

            using JsonDocument depth = JsonDocument.Parse(await File.ReadAllTextAsync(path));
            var bids = ReadLevels(depth.RootElement.GetProperty("bids")).OrderByDescending(l => l[0]);
            var asks = ReadLevels(depth.RootElement.GetProperty("asks")).OrderBy(l => l[0]);

            // This dictionary holds only symbol, bids and asks. The ccxt unified order book also
            // carries timestamp, datetime and nonce.
            return new Dictionary<string, object>
            {
                ["symbol"] = symbol,
                ["bids"] = bids.Take(limit).Select(l => (object)new List<object> { l[0], l[1] }).ToList(),
                ["asks"] = asks.Take(limit).Select(l => (object)new List<object> { l[0], l[1] }).ToList()
            };
        }

        private static List<decimal[]> ReadLevels(JsonElement side)
        {
            return side.EnumerateArray()
                       .Select(l => new[] { ParseDecimal(l[0]), ParseDecimal(l[1]) })
                       .ToList();
        }

        private static decimal ParseDecimal(JsonElement value)
        {
            return decimal.Parse(value.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
