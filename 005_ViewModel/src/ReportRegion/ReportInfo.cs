/*
 * Keeps process-wide report settings and query conditions, together with the TransactionInfo that
 * identifies one report transaction. ReportInfo has only static members: view and view-model names
 * that ReportCompositeViewModel resolves, and a Conditional map filled by AddConditional.
 * TransactionInfo raises change notifications from its property setters, which lets bindings
 * follow updates.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.Practices.Prism.ViewModel;
using Infrastructure;
namespace ViewModel.ReportRegion
{

    public class ReportInfo : NotificationObject
    {
        /// <summary>
        /// These are static, so every ReportCompositeViewModel built later resolves the same names
        /// until they are reassigned.
        /// </summary>
        public static string reprotViewName;
        public static string reprotViewModelName;
        public static string mainView;
        public static string formProcessorType;
        public ReportInfo()
        {

        }
        /// <summary>
        /// 用作查询统计
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> Conditional = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Each call writes all four entries under name, creating the inner map if needed and
        /// overwriting old values. Omitted optional arguments therefore reset type and sort to
        /// null. Example: AddConditional("a", "&gt;", "1", "int") followed by AddConditional("a",
        /// "&lt;", "2") leaves type null.
        /// </summary>
        public static void AddConditional(string name, string operationSymbols, string value, string type = null, string sort = null)
        {
            if (!Conditional.ContainsKey(name))
            {
                Conditional.Add(name, new Dictionary<string, string>());
            }
            if (!Conditional[name].ContainsKey("operationSymbols"))
            {
                Conditional[name].Add("operationSymbols", operationSymbols);
            }
            else
            {
                Conditional[name]["operationSymbols"] = operationSymbols;
            }
            if (!Conditional[name].ContainsKey("value"))
            {
                Conditional[name].Add("value", value);
            }
            else
            {
                Conditional[name]["value"] = value;
            }
            if (!Conditional[name].ContainsKey("type"))
            {
                Conditional[name].Add("type", type);
            }
            else
            {
                Conditional[name]["type"] = type;
            }
            if (!Conditional[name].ContainsKey("sort"))
            {
                Conditional[name].Add("sort", sort);
            }
            else
            {
                Conditional[name]["sort"] = sort;
            }
        }
    }
    public class TransactionInfo : NotificationObject
    {
        /// <summary>
        /// Assigning these public fields directly, as the three-argument constructor does, raises
        /// no PropertyChanged.
        /// </summary>
        public int id;
        public string sdlcName;
        private TransactionType transactionType;

        public TransactionInfo()
        {
        }

        public TransactionInfo(int id, TransactionType transactionType, string sdlcName)
        {
            this.id = id;
            this.sdlcName = sdlcName;
            this.transactionType = transactionType;
        }

        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                // Setters notify only when the value actually changes, so assigning the current
                // value is silent.
                if (id != value)
                {
                    this.id = value;
                    this.RaisePropertyChanged<int>(() => this.Id);
                }
            }
        }

        public string RdlcName
        {
            get
            {
                return this.sdlcName;
            }
            set
            {
                if (sdlcName != value)
                {
                    this.sdlcName = value;
                    this.RaisePropertyChanged<string>(() => this.RdlcName);
                }
            }
        }
        public TransactionType TransactionType
        {
            get
            {
                return this.transactionType;
            }
            set
            {
                if (transactionType != value)
                {
                    this.transactionType = value;

                    this.RaisePropertyChanged<TransactionType>(() => this.TransactionType);
                }
            }
        }
    }
}
