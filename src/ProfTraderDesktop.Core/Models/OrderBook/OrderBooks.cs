/*
 * Holds the data shapes for order-book analysis. A GroupedOrderBookModel carries ask and bid lists
 * of OrderBookGroupModel, each bundling OrderBookEntryModel rows under a key with figures supplied
 * by the caller. OrderBookAnalysis gathers the levels found from those groups plus the spread, and
 * at construction derives a comma-joined price string for each level list.
 */
using System.Collections.Generic;
using System.Linq;

namespace ProfTraderDesktop.Core.Models.OrderBook
{
    public class GroupedOrderBookModel
    {
        public GroupedOrderBookModel(List<OrderBookGroupModel> askGroups, List<OrderBookGroupModel> bidGroups)
        {
            AskGroups = askGroups;
            BidGroups = bidGroups;
        }
        public List<OrderBookGroupModel> AskGroups { get; set; }
        public List<OrderBookGroupModel> BidGroups { get; set; }
    }
    public class OrderBookAnalysis
    {
        public OrderBookAnalysis(decimal spread, List<OrderLevelModel> supportLevels, List<OrderLevelModel> resistanceLevels, List<OrderLevelModel> orderFlow, List<OrderLevelModel> obiOrderFlow)
        {
            Spread = spread;
            SupportLevels = supportLevels;
            ResistanceLevels = resistanceLevels;
            OrderFlow = orderFlow;
            ObiOrderFlow = obiOrderFlow;

            // The strings are built once from the lists as passed, so adding to a list or
            // replacing it later leaves the string unchanged; prices 100.5 and 101 give
            // "100.5,101", an empty list gives an empty string, and a null list throws.
            SupportsString = string.Join(",", supportLevels.Select(l => l.Price));
            ResistanceString = string.Join(",", resistanceLevels.Select(l => l.Price));
            OrderFlowString = string.Join(",", orderFlow.Select(l => l.Price));
            ObiOrderFlowString = string.Join(",", obiOrderFlow.Select(l => l.Price));


        }
        public decimal Spread { get; set; }
        public List<OrderLevelModel> SupportLevels { get; set; }
        public List<OrderLevelModel> ResistanceLevels { get; set; }
        public List<OrderLevelModel> OrderFlow { get; set; }
        public List<OrderLevelModel> ObiOrderFlow { get; set; }
        public string SupportsString { get; set; }
        public string ResistanceString { get; set; }
        public string OrderFlowString { get; set; }
        public string ObiOrderFlowString { get; set; }
    }
    public class OrderBookEntryModel
    {
        public OrderBookEntryModel(decimal price, decimal quantity)
        {
            this.Price = price;
            this.Quantity = quantity;
            // Sum is fixed at construction, for example price 2.5 and quantity 4 give 10, and
            // setting Price or Quantity afterwards does not recompute it.
            this.Sum = this.Price * this.Quantity;
        }
        public decimal Price { get; set; }  
        public decimal Quantity { get; set; }
        public decimal Sum { get; set; }
    }
    public class OrderBookGroupModel
    {
        /// <summary>
        /// The three figures are stored as given under the Average names; nothing here checks them
        /// against Orders.
        /// </summary>
        public OrderBookGroupModel(decimal key, List<OrderBookEntryModel> orders, decimal price, decimal quantity, decimal sum)
        {
            Key = key;
            Orders = orders;
            AveragePrice = price;
            AverageQuantity = quantity;
            AverageSum = sum;
        }
        public decimal Key { get; set; }           
        public List<OrderBookEntryModel> Orders { get; set; }
        public decimal AveragePrice { get; set; }
        public decimal AverageQuantity { get; set; }
        public decimal AverageSum { get; set; }
    }
}
