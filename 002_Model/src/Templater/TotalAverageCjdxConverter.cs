/*
 * Builds one summary line of seven averaged financial ratios over a bound collection of stock
 * rows. It collects each ratio into its own list, averages every list, and joins labeled
 * two-decimal values with full-width separators. Input that is not an IEnumerable<object> returns
 * "$0.00".
 */
namespace Model.Templater {
    using Infrastructure;
    using Model;
    using Model.DatabaseObjects;
    using Model.Profiles;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Data;
    /// <summary>
    /// ConvertBack throws, so bindings must be one-way.
    /// </summary>
    public class TotalAverageCjdxConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Covariance lets a collection of any reference-type rows pass this cast; collections
            // of value types do not and fall to the "$0.00" branch.
            var value1 = value as IEnumerable<object>;
            if (value1 == null) { return "$0.00"; }
            var cleanProfitcompare = new List<decimal>();
            var incomecompare = new List<decimal>();
            var quanyibi = new List<decimal>();
            var jingyilv = new List<decimal>();
            var maolilv = new List<decimal>();
            var yingyelirunlv = new List<decimal>();
            var jinglirunlv = new List<decimal>();
            // Every element must be a DatabaseObject_StockCjdx; any other element type throws
            // InvalidCastException, and no row is skipped.
            foreach (var obj in value1) {
                cleanProfitcompare.Add(((DatabaseObject_StockCjdx)obj).CleanProfitCompare);
                incomecompare.Add(((DatabaseObject_StockCjdx)obj).IncomeCompare);
                quanyibi.Add(((DatabaseObject_StockCjdx)obj).QuanYiBi);
                jingyilv.Add(((DatabaseObject_StockCjdx)obj).JingYiLv);
                maolilv.Add(((DatabaseObject_StockCjdx)obj).MaoLiLv);
                yingyelirunlv.Add(((DatabaseObject_StockCjdx)obj).YingYeLiRunLv);
                jinglirunlv.Add(((DatabaseObject_StockCjdx)obj).JingLiRunLv);
                }
            // An empty bound collection averages each indicator as 0;
            // e.g. 1.5 and 2.5 give "2.00".
            return "利润同比" + string.Format("{0:N2}", System.Convert.ToDecimal(cleanProfitcompare.DefaultIfEmpty().Average()))
                 + "｜收入同比" + string.Format("{0:N2}", System.Convert.ToDecimal(incomecompare.DefaultIfEmpty().Average()))
                 + "｜权益比" + string.Format("{0:N2}", System.Convert.ToDecimal(quanyibi.DefaultIfEmpty().Average()))
                 + "｜净益率" + string.Format("{0:N2}", System.Convert.ToDecimal(jingyilv.DefaultIfEmpty().Average()))
                 + "｜毛利率" + string.Format("{0:N2}", System.Convert.ToDecimal(maolilv.DefaultIfEmpty().Average()))
                 + "｜营业利润率" + string.Format("{0:N2}", System.Convert.ToDecimal(yingyelirunlv.DefaultIfEmpty().Average()))
                 + "｜净利润率" + string.Format("{0:N2}", System.Convert.ToDecimal(jinglirunlv.DefaultIfEmpty().Average()));
            }
        public object ConvertBack(object value, Type targetType, object parameter,
                                     System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
            }
        }
    }
