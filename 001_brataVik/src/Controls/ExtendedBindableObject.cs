using System;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace brataVik.Controls
{
    /// <summary>
    /// A bindable object that raises property changes by naming the property in a lambda.
    /// </summary>
    public abstract class ExtendedBindableObject : BindableObject
    {
        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var name = ((MemberExpression)property.Body).Member.Name;
            OnPropertyChanged(name);
        }
    }
}
