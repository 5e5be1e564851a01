/*
 * Builds two read-only report tables by replaying sorted trades: per-symbol holdings with running
 * cost and average cost, and realised gains on cash sales and margin closings. Each report clears
 * itself, then feeds trades one at a time to Read. Gain first works out a gain row from the
 * holdings as they stand before the trade, and only then passes the trade to its own Position so
 * the holdings move forward. Position finds rows through a hash keyed by symbol and type, and
 * lists trades that would push holdings below zero; after the pass it shows them in a message box.
 * Both Refresh methods change the filter and sort of the main form's trade view.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace FinBook.Report
{
    /// <summary>
    /// Base for replayed reports: a subclass resets its state in Clear, takes trades one at a time
    /// in Read, and builds its result view in Refresh.
    /// </summary>
    public abstract class Report
    {
        /// <summary>
        /// Filter text that subclasses may set; Position sets it to hide rows whose quantity is
        /// zero.
        /// </summary>
        public string RowFilter;

        public abstract void Clear();
        public abstract DataView Refresh(frmMain main);
        public abstract void Read(UserData.TradeRow trade);

        // ソート済みのデーターセットを受けとる場合
        public void Read(DataView source)
        {
            // Clearing first means each Refresh rebuilds the report from nothing instead of adding
            // to earlier results. Every row in the view must be a UserData.TradeRow, or the cast
            // below fails.
            Clear();

            foreach (DataRowView rowView in source) {
                DataRow dr = rowView.Row;
                Read((UserData.TradeRow)dr);
            }
        }
    }

    public class Gain : Report
    {
        /// <summary>
        /// Gain rows and the holdings both come from the one ReportDataSet built in the
        /// constructor.
        /// </summary>
        private ReportDataSet.GainDataTable Table;
        /// <summary>
        /// Holdings used to look up the average cost of each sale before that sale is applied.
        /// </summary>
        private Position Position;
        /// <summary>
        /// Trades dated earlier than this still update holdings but make no gain row.
        /// </summary>
        private DateTime DateFrom;

        public Gain()
        {
            ReportDataSet ds = new ReportDataSet();
            this.Position = new FinBook.Report.Position(ds);
            this.Table = ds.Gain;
        }

        public override void Clear()
        {
            Table.Clear();
            Position.Clear();
        }

        /// <summary>
        /// DateFrom is set before Read so UpdateGain can skip earlier trades while Position still
        /// counts them.
        /// </summary>
        public override DataView Refresh(frmMain main)
        {
            DataView source = FinBook.Report.Position.GetDataView(main);
            DateFrom = main.DateFrom;
            Read(source);
            Position.ShowError(main);

            DataView dv = Table.DefaultView;
            dv.AllowDelete = dv.AllowEdit = dv.AllowNew = false;
            dv.Sort = "Date DESC, Symbol, Type";
            return dv;
        }

        /// <summary>
        /// Order matters: the gain must use the cost of the holding before the sale, so
        /// Position.Read runs second.
        /// </summary>
        public override void Read(UserData.TradeRow trade)
        {
            UpdateGain(trade);
            Position.Read(trade);
        }

        /// <summary>
        /// Writes one gain row for a cash sale, a margin return or a cash-to-margin trade. Other
        /// trade types, cash buys and trades before DateFrom add nothing.
        /// </summary>
        private void UpdateGain(UserData.TradeRow trade)
        {
            User.TradeType tradeType = (User.TradeType)trade.TradeType;
            if (trade.Date < DateFrom)
                return;

            string symbol = trade.Symbol;
            ReportDataSet.GainRow gainRow;
            PositionType type;

            switch (tradeType) {
            case User.TradeType.Cash:
                // Sales carry negative quantities, so a positive cash quantity is a buy and makes
                // no gain.
                if (trade.Quantity > 0)
                    return;

                gainRow = Table.NewGainRow();
                type = PositionType.Cash;

                gainRow.Quantity = -trade.Quantity;
                gainRow.Amount = trade.Amount;

                ReportDataSet.PositionRow posRow = Position.Find(symbol, type);
                // With no holding row, the row keeps no cost or gain. Example: selling 40 at
                // Amount 24000 against an average cost of 500 gives Cost 20000 and Gain 4000.
                if (posRow != null) {
                    gainRow.AverageCost = posRow.AverageCost;
                    long cost = FinBook.Report.Position.GetAverageCost(
                        posRow, gainRow.Quantity);
                    gainRow.Cost = cost;	// 取得価額
                    gainRow.Gain = (int)(gainRow.Amount - gainRow.Cost);	// 売却損益
                }
                break;

            case User.TradeType.MarginReturn:
            case User.TradeType.CashToMargin:
                gainRow = Table.NewGainRow();

                long cost2 = Account.GetCost(trade);

                gainRow.Cost = cost2;
                // For cash-to-margin, the cash holding's cost for the moved quantity is added to
                // the amount. The price is the cash average cost rounded up, unless the trade has
                // a price of its own.
                long amount = Math.Abs(trade.Amount);
                int quantity = trade.Quantity;
                if (trade.TradeType == (int)User.TradeType.CashToMargin) {
                    ReportDataSet.PositionRow row =
                        Position.Find(symbol, PositionType.Cash);
                    if (row != null) {
                        gainRow.Price = (int)Math.Ceiling(row.AverageCost);
                        amount += FinBook.Report.Position.GetAverageCost(
                            row, quantity);
                    }
                }
                gainRow.Amount = amount;

                int q;

                // A negative quantity records a MarginBuy gain as amount minus cost. Otherwise it
                // records a MarginSell gain as cost minus amount.
                if (quantity < 0) {
                    type = PositionType.MarginBuy;
                    q = -quantity;
                    gainRow.Gain = (int)(amount - cost2);
                } else {
                    type = PositionType.MarginSell;
                    q = quantity;
                    gainRow.Gain = (int)(cost2 - amount);
                }
                gainRow.Quantity = q;
                // This is integer division of a long. For example, a cost of 1001 over 2 shares
                // gives 500.
                gainRow.AverageCost = cost2 / q;
                break;

            default:
                return;
            }

            gainRow.Date = trade.Date;
            gainRow.Symbol = symbol;
            gainRow.SecName = trade.SecName;
            gainRow.Type = (int)type;
            // Type names are taken by the enum's numeric value, so each PositionType used must be
            // 0, 1 or 2.
            gainRow.TypeName = FinBook.Report.Position.PositionTypeNames[(int)type];

            if (!trade.IsPriceNull())
                gainRow.Price = trade.Price;

            if (!trade.IsWithholdingNull())
                gainRow.Withholding = trade.Withholding;

            Table.AddGainRow(gainRow);
        }
    }

    public class Position : Report
    {
        /// <summary>
        /// Display names for the position types, indexed by the PositionType value.
        /// </summary>
        public static string[] PositionTypeNames = new string[] {
            "現物買",
            "信用買",
            "信用売"
        };

        private ReportDataSet.PositionDataTable Table;
        /// <summary>
        /// Maps "symbol:type" to its PositionRow so each symbol and type has only one row.
        /// </summary>
        private System.Collections.Hashtable _hash =
            new System.Collections.Hashtable();
        /// <summary>
        /// Trades that would have pushed a holding below zero; ShowError reports them.
        /// </summary>
        private System.Collections.ArrayList _incorrectPositions =
            new System.Collections.ArrayList();

        public Position(ReportDataSet data)
        {
            Table = data.Position;
            RowFilter = "[Quantity] <> 0";
        }

        public Position()
            : this (new ReportDataSet())
        { }

        public override void Clear()
        {
            Table.Clear();
            _hash.Clear();
            _incorrectPositions.Clear();
        }

        public static DataView GetDataView(frmMain main)
        {
            // Changes the filter and sort of the form's shared trade view instead of making a
            // copy.
            DataView source = main.TradeDataView;
            Account account = main.CurrentAccount;
            string accountFilter = (account != null) ? account.RowFilter : null;
            source.RowFilter = frmMain.ConcatRowFilters(
                accountFilter, main.PeriodToRowFilter);
            // Within one date and trade type, positive quantities (buys) come before sales, so a
            // same-day sale is less likely to be flagged as selling more than is held.
            source.Sort = "[Date], [TradeType], [Quantity] DESC";
            return source;
        }

        public override DataView Refresh(frmMain main)
        {
            DataView source = GetDataView(main);
            Read(source);
            ShowError(main);

            DataView dv = Table.DefaultView;
            dv.AllowDelete = dv.AllowEdit = dv.AllowNew = false;
            RowFilter = RowFilter;
            dv.Sort = "Symbol, Type";
            return dv;
        }

        public void ShowError(IWin32Window owner)
        {
            // Nothing is shown unless the last pass recorded an oversold holding.
            if (_incorrectPositions.Count == 0)
                return;

            AdjustedPosition.Show(owner, _incorrectPositions);
        }

        // ソートはtradeDateで行うこと
        public override void Read(UserData.TradeRow trade)
        {
            // Trades must arrive in date order, because each trade changes the running holdings
            // left by the trades before it.
            string symbol = trade.Symbol;
            string secName = trade.SecName;
            User.TradeType type = (User.TradeType)trade.TradeType;
            int quantity = trade.Quantity;
            long cost;
            ReportDataSet.PositionRow pos;

            switch (type) {
            case User.TradeType.Cash:
                UpdateRow(trade, PositionType.Cash, quantity);
                break;

            case User.TradeType.MarginNew:
                UpdateRowForMarginTrade(trade, quantity, true);
                break;

            case User.TradeType.MarginReturn:
                UpdateRowForMarginTrade(trade, quantity, false);
                break;

            case User.TradeType.MarginToCash:
                cost = UpdateRow(trade, PositionType.MarginBuy, -quantity);
                pos = Find(trade, PositionType.Cash);
                // Closing a margin buy by delivery moves the shares into cash. They take on the
                // margin cost released by UpdateRow, less the trade amount.
                pos.Quantity += quantity;
                pos.Cost += (cost - trade.Amount);
                pos.AverageCost = (double)pos.Cost / Math.Abs(pos.Quantity);
                break;

            case User.TradeType.CashToMargin:
                // The shares leave the cash holding and go into a margin sell holding of the same
                // size.
                UpdateRow(trade, PositionType.Cash, -quantity);
                UpdateRow(trade, PositionType.MarginSell, -quantity);
                break;
            }
        }

        private void UpdateRowForMarginTrade(
            UserData.TradeRow trade, int quantity, bool fNew)
        {
            PositionType type;
            // Maps a margin trade to a side and a signed change. New -100 opens MarginSell +100, a
            // return of +100 closes MarginSell -100, new +100 opens MarginBuy +100, and a return
            // of -100 closes MarginBuy -100.
            if ((fNew && quantity < 0) || (!fNew && quantity > 0)) {
                type = PositionType.MarginSell;
                quantity = -quantity;
            } else {
                type = PositionType.MarginBuy;
            }
            UpdateRow(trade, type, quantity);
        }

        // 増減したCost
        private long UpdateRow(UserData.TradeRow trade,
            PositionType type, int quantity)
        {
            // Returns the change in cost. If the trade has a SecName, Find creates the row when it
            // is missing.
            ReportDataSet.PositionRow pos = Find(trade, type);
            return UpdateRow(trade, pos, quantity);
        }

        // 増減したCost
        private long UpdateRow(UserData.TradeRow trade,
            ReportDataSet.PositionRow pos, int quantity)
        {
            // Example: with a holding of 100 at a Cost of 50000, selling 40 removes 20000 and
            // leaves an average of 500. Selling all 100 removes the full 50000.
            long cost;
            int newQuantity = pos.Quantity + quantity;
            // A holding cannot go below zero. The extra shares are dropped and the trade is
            // recorded for the error message.
            if (newQuantity < 0) {
                _incorrectPositions.Add(new AdjustedPosition(trade));
                newQuantity = 0;
            }
            if (newQuantity != 0) {
                if (quantity > 0) {
                    cost = Math.Abs(trade.Amount);
                    pos.Cost += cost;
                } else {
                    // Cash sales remove cost at the average cost. Margin closings remove the cost
                    // given by Account.GetCost.
                    if (pos.Type == (int)PositionType.Cash) {
                        cost = GetAverageCost(pos, -quantity);
                    } else {
                        cost = Account.GetCost(trade);
                    }
                    pos.Cost -= cost;
                }
                pos.AverageCost = (double)pos.Cost / Math.Abs(newQuantity);
            } else {
                // When the holding reaches zero, all of its remaining cost is released. This also
                // avoids a division by zero quantity.
                cost = pos.Cost;
                pos.Cost = 0;
                pos.AverageCost = 0;
            }
            pos.Quantity = newQuantity;
            return cost;
        }

        public static long GetAverageCost(ReportDataSet.PositionRow pos,
            int quantity)
        {
            // Selling the whole holding returns its exact cost, so no rounding is left behind.
            // Otherwise the cost is rounded up: 1000 over 3 shares gives 334 for one share.
            if (pos.Quantity == quantity)
                return pos.Cost;

            double avcost = pos.AverageCost * quantity;
            return (long)Math.Ceiling(avcost);
        }

        private ReportDataSet.PositionRow Find(
            string symbol, string secName, PositionType type)
        {
            string key = symbol + ":" + (int)type;
            ReportDataSet.PositionRow row =
                (ReportDataSet.PositionRow)_hash[key];

            // Lookups with a null secName never create a row. They return null when the key is
            // missing, which Gain checks for.
            if (row == null && secName != null) {
                row = Table.AddPositionRow(
                    symbol, secName,
                    (int)type, PositionTypeNames[(int)type],
                    0, 0, 0);
                _hash[key] = row;
            }
            return row;
        }
        private ReportDataSet.PositionRow Find(
            UserData.TradeRow trade, PositionType type)
        {
            return Find(trade.Symbol, trade.SecName, type);
        }
        public ReportDataSet.PositionRow Find(string symbol, PositionType type)
        {
            return Find(symbol, null, type);
        }

        private class AdjustedPosition
        {
            private UserData.TradeRow TradeRow;

            public AdjustedPosition(UserData.TradeRow trade)
            {
                TradeRow = trade;
            }

            public static void Show(IWin32Window owner, System.Collections.ArrayList al)
            {
                // Lists each oversold trade's date, security name and symbol under a fixed
                // warning.
                string message =
                    "下記の銘柄が保有高を超えて売却されています。\n" +
                    "記帳漏れか、現株入庫などが原因として考えられます。\n" +
                    "これらの銘柄に対する保有数や取得価額、売買益などは\n" +
                    "正しく計算されない場合があります。\n";
                System.Text.StringBuilder sb = new System.Text.StringBuilder(message);
                foreach (AdjustedPosition pos in al) {
                    UserData.TradeRow tr = pos.TradeRow;
                    sb.Append(string.Format(
                        "\n{0:yyyy/M/d} {2} ({1})",
                        tr.Date, tr.Symbol, tr.SecName
                        ));
                }
                MessageBox.Show(owner, sb.ToString(),
                    "保有数エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
