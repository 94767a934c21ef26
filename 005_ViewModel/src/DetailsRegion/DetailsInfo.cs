/*
 * Holds the data handed to detail view models. TransactionInfo carries the record id, a second id,
 * the name of the main view to return to, and whether the record is being added or changed. Each
 * of its setters raises a change notification only when the value actually differs.
 */
namespace ViewModel.DetailsRegion
{
    using System.Linq.Expressions;
    using Microsoft.Practices.Prism.ViewModel;

    /// <summary>
    /// The two fields are static, so one pair of names is shared by the whole application instead
    /// of one per instance.
    /// </summary>
    public class DetailInfo : NotificationObject
    {
        public static string detailViewName;
        public static string detailViewModelName;
    }

    public class TransactionInfo : NotificationObject
    {
        private long id;
        private long otherId;
        private string selfMainView;
        private TransactionType transactionType;

        /// <summary>
        /// Leaves Id and OtherId at 0, SelfMainView null and TransactionType at 正在新增, the enum's 0
        /// value.
        /// </summary>
        public TransactionInfo()
        {
        }
        /// <summary>
        /// OtherId defaults to 0 when it is omitted.
        /// </summary>
        public TransactionInfo(long id, TransactionType transactionType, string selfMainView, long otherId = 0)
        {
            this.id = id;
            this.selfMainView = selfMainView;
            this.transactionType = transactionType;
            this.otherId = otherId;
        }
        public long Id
        {
            get
            {
                return this.id;
            }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    this.RaisePropertyChanged(() => this.Id);
                }
            }
        }
        public long OtherId
        {
            get
            {
                return this.otherId;
            }
            set
            {
                if (this.otherId != value)
                {
                    this.otherId = value;
                    this.RaisePropertyChanged(() => this.OtherId);
                }
            }
        }
        public string SelfMainView
        {
            get
            {
                return this.selfMainView;
            }
            set
            {
                if (this.selfMainView != value)
                {
                    this.selfMainView = value;
                    this.RaisePropertyChanged(() => this.SelfMainView);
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
                if (this.transactionType != value)
                {
                    this.transactionType = value;
                    this.RaisePropertyChanged(() => this.TransactionType);
                }
            }
        }
    }
}
