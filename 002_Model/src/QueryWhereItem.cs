/*
 * Turns one column filter, made of an operator token and the user's text, into a SQL WHERE
 * fragment qualified as TableName.ColumnName. The constructor works out the operators the column
 * allows from its comment and DataType and stores them in Symbols, then preselects the first one.
 * In Symbols, keys are display labels and values are the tokens GetWhereQuery switches on. The
 * caller then sets Symbol and Value, and the Symbol setter keeps SymbolCn in step. GetWhereQuery
 * cleans Value, checks it against the data type and the operator's item count, and returns the
 * fragment. When the input is rejected it returns an empty string after calling
 * ShowMessageHeader.ShowMessage.
 */
using Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Model
{
    /// <summary>
    /// One instance holds one column's filter. Its Symbols set is fixed by SetSymbols during
    /// construction, and GetWhereQuery can be called repeatedly, cleaning Value again on each call.
    /// </summary>
    public class QueryWhereItem : NotificationObject
    {
        /// <summary>
        /// Marks the filter read-only when DataType is exactly the string datetime, or when
        /// ColumnComment is one of the keys of SearchQuery.MenuComments. The flag is only exposed
        /// to callers through IsReadOnly.
        /// </summary>
        public QueryWhereItem(DatabaseObject_TableColumnInfo tableColumnInfo)
        {
            this.tableColumnInfo = tableColumnInfo;
            if (this.tableColumnInfo.DataType == "datetime")
            {
                this.isReadOnly = true;
            }
            if (SearchQuery.MenuComments.Keys.Contains(this.tableColumnInfo.ColumnComment))
            {
                this.isReadOnly = true;
            }
            // SetSymbols must run before the next two lines, because they read the first entry of
            // Symbols.
            SetSymbols();
            // Writes the field rather than the Symbol property, so SymbolCn is not rebuilt
            // automatically. If Symbols is empty (a DataType SetSymbols does not list),
            // FirstOrDefault yields a default pair: symbol becomes null and symbolCn becomes the
            // comment followed by a space.
            this.symbol = this.Symbols.FirstOrDefault().Value;
            // Built by hand because the field write above skips the Symbol setter, which normally
            // keeps this text in step.
            this.symbolCn = this.tableColumnInfo.ColumnComment + " " + this.Symbols.FirstOrDefault().Key;
        }
        private DatabaseObject_TableColumnInfo tableColumnInfo;
        /// <summary>
        /// Maps display label to SQL operator token. Symbol holds one of the tokens, and SymbolCn
        /// holds the column comment plus the label that matches it.
        /// </summary>
        private Dictionary<string, string> symbols;
        private string symbol;
        private string symbolCn;
        /// <summary>
        /// Changed only by the constructor and the IsReadOnly setter.
        /// </summary>
        private bool isReadOnly = false;
        /// <summary>
        /// Starts as an empty string, so a filter the user never touched counts as blank in
        /// GetWhereQuery.
        /// </summary>
        private string value = "";

        /// <summary>
        /// Returns the WHERE fragment for the current Symbol and Value. It returns an empty string
        /// when there is nothing to filter, after reporting rejected input, or when no case matches
        /// the type and operator. As a side effect it writes the cleaned text back into the value
        /// field without going through the Value setter.
        /// </summary>
        public string GetWhereQuery()
        {
            string type = this.tableColumnInfo.DataType;
            // Built from SymbolCn at call time, so the error text names the column and the label
            // of the operator chosen now.
            string message = this.symbolCn + " 附近语法错误，请检查输入值是否有误";
            // Trim set: tab, ASCII space, the full-width ideographic space and the ASCII comma,
            // removed only from the ends of strings.
            char[] clearArr = new char[] { '\t',' ', '　', ',' };
            string query = "";
            // IS NULL and IS NOT NULL take no operand, so only those two may continue with a blank
            // value.
            if (StringHelper.IsNullOrWhiteSpace(this.Value) && this.Symbol != "IS NULL" && this.Symbol != "IS NOT NULL")
            {
                return query;
            }
            Regex regex = new Regex(@"[""'`\\]");
            // Removes every double quote, single quote, backtick and backslash, then trims the
            // trim set from both ends. Example: the input " 'a',b ," becomes "a,b".
            this.value = regex.Replace(this.Value, "").Trim(clearArr);
            List<string> validItems = new List<string>();
            // Splits only on the ASCII comma; a full-width comma stays inside an item.
            foreach (string item in this.Value.Split(','))
            {
                string vi = item.Trim(clearArr);
                if (!StringHelper.IsNullOrWhiteSpace(vi))
                {
                    validItems.Add(vi);
                }
            }
            // Catches input made only of separators, such as ",, ,". That input passes the first
            // blank check but trims to nothing and yields no items.
            if (validItems.Count == 0 && this.Symbol != "IS NULL" && this.Symbol != "IS NOT NULL")
            {
                return query;
            }
            // Stores the items rejoined with single commas; the comparison, LIKE and numeric IN
            // branches below insert this string as it is. Example: "1, ,2" gives the items 1 and 2
            // and the value "1,2".
            this.value = String.Join(",", validItems);
            // int and long columns are both checked with long.TryParse, so any number in the long
            // range passes for an int column too.
            if (type == "int" || type == "long")
            {
                foreach (string item in validItems)
                {
                    // Every item must parse, including items beyond the first two that BETWEEN
                    // ignores, and one bad item rejects the whole filter. With IS NULL or IS NOT
                    // NULL, any typed text is let through unchecked.
                    if (!long.TryParse(item, out long n) && this.Symbol != "IS NULL" && this.Symbol != "IS NOT NULL")
                    {
                        ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息",true);
                        return query;
                    }
                }
            }
            else if (type == "float")
            {
                foreach (string item in validItems)
                {
                    // float.TryParse without a culture argument uses the current culture's number
                    // format, so the accepted decimal separator depends on the machine's settings.
                    if (!float.TryParse(item, out float n) && this.Symbol != "IS NULL" && this.Symbol != "IS NOT NULL")
                    {
                        ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                        return query;
                    }
                }
            }
            else if (type == "double")
            {
                foreach (string item in validItems)
                {
                    if (!double.TryParse(item, out double n) && this.Symbol != "IS NULL" && this.Symbol != "IS NOT NULL")
                    {
                        ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                        return query;
                    }
                }
            }
            else if (type == "decimal")
            {
                foreach (string item in validItems)
                {
                    if (!decimal.TryParse(item, out decimal n) && this.Symbol != "IS NULL" && this.Symbol != "IS NOT NULL")
                    {
                        ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                        return query;
                    }
                }
            }
            else if (type == "datetime")
            {
                foreach (string item in validItems)
                {
                    // LIKE %...% is also exempt here, so a fragment that DateTime.TryParse rejects
                    // can still be searched as text. Plain LIKE and NOT LIKE still need a
                    // parseable date.
                    if (!DateTime.TryParse(item, out DateTime n) && this.Symbol != "IS NULL" && this.Symbol != "IS NOT NULL" && this.Symbol != "LIKE %...%")
                    {
                        ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                        return query;
                    }
                }
            }
            // Builds the fragment by type, then by operator. A type or operator with no case here
            // leaves query empty and shows no message; IN(...) on a datetime column is one
            // example.
            switch (type)
            {
                case "int":
                case "long":
                case "float":
                case "double":
                case "decimal":
                    switch (this.Symbol)
                    {
                        case "=":
                        case "!=":
                        case ">":
                        case ">=":
                        case "<":
                        case "<=":
                            // Comparisons need exactly one item, inserted unquoted: Symbol >= with
                            // the value 5 on table t, column c gives "t.c >= 5". The value "1,2"
                            // is rejected rather than cut down to one item.
                            if (validItems.Count == 1)
                            {
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " " + this.Symbol + " " + this.Value;
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "LIKE":
                            if (validItems.Count == 1)
                            {
                                // The ::text cast (PostgreSQL syntax) lets LIKE match the number
                                // as text. The value has already passed the numeric parse, so it
                                // carries no % or _ wildcards and must match the whole text.
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + "::text LIKE '" + this.Value + "'";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "NOT LIKE":
                            if (validItems.Count == 1)
                            {
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + "::text NOT LIKE '" + this.Value + "'";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "LIKE %...%":
                            if (validItems.Count == 1)
                            {
                                // Wraps the value in % on both sides, so 12 matches any number
                                // whose text contains 12, such as 3120.
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + "::text LIKE '%" + this.Value + "%'";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "IN(...)":
                            if (validItems.Count > 0)
                            {
                                // Numeric IN lists are inserted unquoted, so the cleaned value
                                // "1,2,3" gives "t.c IN (1,2,3)".
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " IN (" + this.Value + ")";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "NOT IN(...)":
                            if (validItems.Count > 0)
                            {
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " NOT IN (" + this.Value + ")";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "BETWEEN":
                            // Takes the first two items as the bounds in the order typed and
                            // ignores the rest. Example: "1,5,9" gives "t.c BETWEEN 1 AND 5".
                            if (validItems.Count >= 2)
                            {
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " BETWEEN " + validItems[0] + " AND " + validItems[1];
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "NOT BETWEEN":
                            if (validItems.Count >= 2)
                            {
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " NOT BETWEEN " + validItems[0] + " AND " + validItems[1];
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "IS NULL":
                            // No operand is used; any typed value is ignored.
                            query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " IS NULL";
                            break;
                        case "IS NOT NULL":
                            query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " IS NOT NULL";
                            break;
                    }
                    break;
                case "datetime":
                    switch (this.Symbol)
                    {
                        case "=":
                        case "!=":
                        case ">":
                        case ">=":
                        case "<":
                        case "<=":
                            if (validItems.Count == 1)
                            {
                                // Datetime operands are wrapped in single quotes as string
                                // literals, unlike the numeric branch.
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " " + this.Symbol + " '" + this.Value + "'";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "LIKE":
                            if (validItems.Count == 1)
                            {
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + "::text LIKE '" + this.Value + "'";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "NOT LIKE":
                            if (validItems.Count == 1)
                            {
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + "::text NOT LIKE '" + this.Value + "'";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "LIKE %...%":
                            if (validItems.Count == 1)
                            {
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + "::text LIKE '%" + this.Value + "%'";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "BETWEEN":
                            // Unlike the numeric and text branches, datetime BETWEEN needs exactly
                            // two items; three items are rejected with the message.
                            if (validItems.Count == 2)
                            {
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " BETWEEN '" + validItems[0] + "' AND '" + validItems[1] + "'";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "NOT BETWEEN":
                            if (validItems.Count == 2)
                            {
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " NOT BETWEEN '" + validItems[0] + "' AND '" + validItems[1] + "'";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "IS NULL":
                            query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " IS NULL";
                            break;
                        case "IS NOT NULL":
                            query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " IS NOT NULL";
                            break;
                    }
                    break;
                case "varchar":
                case "text":
                    // Text columns pass no type check above, so any item is accepted. Every
                    // operand below is wrapped in single quotes.
                    switch (this.Symbol)
                    {
                        case "=":
                        case "!=":
                            if (validItems.Count == 1)
                            {
                                // Compares against the cleaned value, so quotes, backticks and
                                // backslashes removed earlier can never be part of the match.
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " " + this.Symbol + " '" + this.Value + "'";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息" , true);
                                return query;
                            }
                            break;
                        case "LIKE":
                            if (validItems.Count == 1)
                            {
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " LIKE '" + this.Value + "'";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "NOT LIKE":
                            if (validItems.Count == 1)
                            {
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " NOT LIKE '" + this.Value + "'";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "LIKE %...%":
                            if (validItems.Count == 1)
                            {
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " LIKE '%" + this.Value + "%'";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "IN(...)":
                            if (validItems.Count > 0)
                            {
                                // Quotes each item, then drops the trailing comma. The items a and
                                // b give "t.c IN ('a','b')".
                                string valuesStr = "";
                                foreach (string item in validItems)
                                {
                                    valuesStr += "'" + item + "',";
                                }
                                valuesStr = valuesStr.TrimEnd(',');
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " IN (" + valuesStr + ")";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "NOT IN(...)":
                            if (validItems.Count > 0)
                            {
                                string valuesStr = "";
                                foreach (string item in validItems)
                                {
                                    valuesStr += "'" + item + "',";
                                }
                                valuesStr = valuesStr.TrimEnd(',');
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " NOT IN (" + valuesStr + ")";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "BETWEEN":
                            if (validItems.Count >= 2)
                            {
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " BETWEEN '" + validItems[0] + "' AND '" + validItems[1] + "'";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "NOT BETWEEN":
                            if (validItems.Count >= 2)
                            {
                                query = this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " NOT BETWEEN '" + validItems[0] + "' AND '" + validItems[1] + "'";
                            }
                            else
                            {
                                ShowMessageHeader.ShowMessage(message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, "提示信息", true);
                                return query;
                            }
                            break;
                        case "IS NULL":
                            // For text columns, IS NULL also treats an empty string as missing.
                            // The parentheses keep the OR grouped if the fragment is joined to
                            // other conditions.
                            query = "(" + this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " IS NULL OR " + this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " = '')";
                            break;
                        case "IS NOT NULL":
                            // The inverse: the column must be both non-null and non-empty.
                            query = "(" + this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " IS NOT NULL AND " + this.tableColumnInfo.TableName + "." + this.tableColumnInfo.ColumnName + " != '')";
                            break;
                    }
                    break;
            }
            return query;
        }
        /// <summary>
        /// Chooses the operator set. A ColumnComment containing the upper-case substring ID
        /// overrides the data type and allows only IN(...) and NOT IN(...). ColumnComment must be
        /// non-null, because Contains is called on it. Every branch assigns symbols, and an
        /// unlisted DataType gets an empty dictionary, so Symbols is non-null when the constructor
        /// finishes.
        /// </summary>
        private void SetSymbols()
        {
            if (this.tableColumnInfo.ColumnComment.Contains("ID"))
            {
                this.symbols = this.symbols = new Dictionary<string, string> { { "在指定项内,用逗号分隔","IN(...)"} ,{ "不在指定项内,用逗号分隔","NOT IN(...)"} };
                return;
            }
            switch (this.tableColumnInfo.DataType)
            {
                case "int":
                case "long":
                case "float":
                case "double":
                case "decimal":
                    // Keys are the labels shown to the user; values are the tokens GetWhereQuery
                    // switches on. A token added here needs a matching case there, or it yields an
                    // empty query.
                    this.symbols = new Dictionary<string, string> { { "等于","=" }, { "不等于","!=" }, { "大于",">" }, { "大于或等于",">=" }, { "小于","<" }, { "小于或等于","<=" }, { "模式匹配","LIKE" }, { "搜索匹配","LIKE %...%" }, { "模式不匹配","NOT LIKE" }, { "在指定项内,用逗号分隔","IN(...)" }, { "不在指定项内,用逗号分隔","NOT IN(...)" }, { "介于(最大值-最小值)范围之内,用逗号分隔","BETWEEN" }, { "不介于(最大值-最小值)范围之内,用逗号分隔","NOT BETWEEN" }, { "为空","IS NULL" }, { "不为空","IS NOT NULL" } };
                    break;
                case "datetime":
                    // Datetime columns get no IN(...) or NOT IN(...) here, and GetWhereQuery has
                    // no datetime case for them either.
                    this.symbols = new Dictionary<string, string> { { "等于", "=" }, { "不等于", "!=" }, { "大于", ">" }, { "大于或等于", ">=" }, { "小于", "<" }, { "小于或等于", "<=" }, { "模式匹配", "LIKE" }, { "搜索匹配", "LIKE %...%" }, { "模式不匹配", "NOT LIKE" }, { "介于(最大值-最小值)范围之内,用逗号分隔", "BETWEEN" }, { "不介于(最大值-最小值)范围之内,用逗号分隔", "NOT BETWEEN" }, { "为空", "IS NULL" }, { "不为空", "IS NOT NULL" } };
                    break;
                case "varchar":
                case "text":
                    // Text columns get no ordering comparisons such as > or <=.
                    this.symbols = new Dictionary<string, string> { { "等于", "=" }, { "不等于", "!=" }, { "模式匹配", "LIKE" }, { "搜索匹配", "LIKE %...%" }, { "模式不匹配", "NOT LIKE" }, { "在指定项内,用逗号分隔", "IN(...)" }, { "不在指定项内,用逗号分隔", "NOT IN(...)" }, { "介于(最大值-最小值)范围之内,用逗号分隔", "BETWEEN" }, { "不介于(最大值-最小值)范围之内,用逗号分隔", "NOT BETWEEN" }, { "为空", "IS NULL" }, { "不为空", "IS NOT NULL" } };
                    break;
                default:
                    this.symbols = new Dictionary<string, string> { };
                    break;
            }
        }
        public DatabaseObject_TableColumnInfo TableColumnInfo
        {
            get { return tableColumnInfo; }
            // Replacing the column changes only what GetWhereQuery and the Symbol setter read
            // afterwards. Symbols, Symbol and IsReadOnly keep the values computed from the
            // constructor's column.
            set { tableColumnInfo = value;RaisePropertyChanged(() => this.TableColumnInfo); }
        }
        public Dictionary<string,string> Symbols
        {
            get { return symbols; }
            set { symbols = value;RaisePropertyChanged(() => Symbols); }
        }
        public string Symbol
        {
            get { return symbol; }
            set
            {
                symbol = value;
                RaisePropertyChanged(() => Symbol);
                // Rebuilds SymbolCn from the label whose token equals the new symbol. A token not
                // in Symbols gives a default pair with a null Key, leaving just the comment and a
                // space. Symbols must be non-null here, or Where throws ArgumentNullException.
                this.SymbolCn = this.tableColumnInfo.ColumnComment + " " + Symbols.Where(w => w.Value == symbol).FirstOrDefault().Key;
            }
        }
        public string SymbolCn
        {
            get { return symbolCn; }
            set { symbolCn = value;RaisePropertyChanged(() => SymbolCn); }
        }
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set { isReadOnly = value;RaisePropertyChanged(() => IsReadOnly); }
        }
        public string Value
        {
            get { return value; }
            // GetWhereQuery replaces this field with the cleaned text directly, so no change
            // notification is raised for that rewrite.
            set { this.value = value;RaisePropertyChanged(() => Value); }
        }
    }


}
