namespace ProfTraderDesktop.Core.Models.OrderBook
{
    /// <summary>
    /// Represents an order level with price, quantity, sum, and strength.
    /// </summary>
    public class OrderLevelModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OrderLevelModel"/> class with the specified parameters.
        /// </summary>
        /// <param name="price">The price of the order level.</param>
        /// <param name="quantity">The quantity of the order level.</param>
        /// <param name="sum">The sum of the order level.</param>
        /// <param name="strength">The strength of the order level.</param>
        /// <param name="levelType">The type of the order level.</param>
        public OrderLevelModel(decimal price, decimal quantity, decimal sum, double strength, OrderLevelType levelType)
        {
            // Values are stored exactly as passed, and every property keeps a public setter, so
            // any of them can change later. Strength is a double while the other amounts are
            // decimal, so combining them needs an explicit conversion.
            Price = price;
            Quantity = quantity;
            Sum = sum;
            Strength = strength;
            LevelType = levelType;
        }

        /// <summary>
        /// Gets or sets the type of the order level.
        /// </summary>
        public OrderLevelType LevelType { get; set; }

        /// <summary>
        /// Gets or sets the price of the order level.
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// Gets or sets the quantity of the order level.
        /// </summary>
        public decimal Quantity { get; set; }

        /// <summary>
        /// Gets or sets the sum of the order level.
        /// </summary>
        public decimal Sum { get; set; }

        /// <summary>
        /// Gets or sets the strength of the order level.
        /// </summary>
        public double Strength { get; set; }
    }

    /// <summary>
    /// The explicit values make default(OrderLevelType) equal 0, which matches neither member.
    /// Sorting by this enum places Resistance (1) before Support (2), whatever the declaration
    /// order.
    /// </summary>
    public enum OrderLevelType
    {
        /// <summary>
        /// Represents the support level type.
        /// </summary>
        Support = 2,

        /// <summary>
        /// Represents the resistance level type.
        /// </summary>
        Resistance = 1
    }
}
