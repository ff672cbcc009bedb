using System;
using System.Collections.Generic;
using System.Linq;
using ProfTraderDesktop.Core.Models.OrderBook;

namespace ProfTraderDesktop.Core.Helpers
{
    public class OrderBookHelper
    {
        /// <summary>
        /// Groups one side of the order book into price buckets of the specified width.
        /// </summary>
        /// <param name="orders">The orders of one side of the order book, best price first.</param>
        /// <param name="priceDepth">The width of a bucket; a bucket's key is the price rounded down to a multiple of it.</param>
        /// <returns>The buckets in the order of the book, best price first.</returns>
        public List<IGrouping<decimal, OrderBookEntryModel>> GroupByPricePrecision(List<OrderBookEntryModel> orders, decimal priceDepth)
        {
            // Floor makes the key the bucket's lower bound on both sides. With depth 10, 109.9 and
            // 101.5 go to 100, and 99.5 goes to 90. GroupBy keeps first-seen order, so the buckets
            // follow the book. A depth of zero throws DivideByZeroException.
            return orders.GroupBy(o => Math.Floor(o.Price / priceDepth) * priceDepth).ToList();
        }

        /// <summary>
        /// Creates one group model a bucket, with the average price, quantity and sum of its orders.
        /// </summary>
        /// <param name="groups">The buckets returned by <see cref="GroupByPricePrecision"/>.</param>
        /// <returns>The group models, in the order of the buckets.</returns>
        public List<OrderBookGroupModel> ProcessGroup(List<IGrouping<decimal, OrderBookEntryModel>> groups)
        {
            // Buckets from GroupBy are never empty, so Average cannot throw here.
            return groups.Select(g => new OrderBookGroupModel(g.Key,
                                                              g.ToList(),
                                                              g.Average(o => o.Price),
                                                              g.Average(o => o.Quantity),
                                                              g.Average(o => o.Sum)))
                         .ToList();
        }
    }
}
