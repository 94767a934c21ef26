// Stand-in for Prism 4's Microsoft.Practices.Prism.ViewModel: the NotificationObject base class the program's models and view models derive from.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Microsoft.Practices.Prism.ViewModel
{
    [Serializable]
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 以属性表达式（如 () => Name）通知该属性已改变
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }
            MemberExpression memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("The expression is not a member access expression.", "propertyExpression");
            }
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // Any member access is accepted here, fields and static members included; Prism 4
                // requires an instance property.
                handler(this, new PropertyChangedEventArgs(memberExpression.Member.Name));
            }
        }
    }
}
