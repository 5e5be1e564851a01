/*
 * Lists position kinds: cash at zero, then margin buy and margin sell.
 */
using FinBook;

namespace FinBook.Report {
    public enum PositionType {
        Cash = 0,
        MarginBuy,
        MarginSell,
    }
}
