namespace Eldalor.DevStore.Client.Component
{
    using Microsoft.VisualStudio.ExtensionsExplorer;
    using Properties;
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;

    /// <summary>
    /// Enables sorting of the results of the Extensions filter using a specific expression.
    /// </summary>
    /// <typeparam name="TSource">The item type being sorted.</typeparam>
    /// <typeparam name="TKey">The key used to sort items.</typeparam>
    internal class ExpressionSortDescriptor<TSource, TKey> : ExpressionSortDescriptor
    {
        /// <summary>
        /// Kept as an expression tree rather than a delegate, so a query provider can translate it.
        /// </summary>
        private Expression<Func<TSource, TKey>> keySelector;

        public ExpressionSortDescriptor(string name,
                                        Expression<Func<TSource, TKey>> keySelector,
                                        System.ComponentModel.ListSortDirection direction)
            : base(name, typeof(TSource), typeof(TKey), direction)
        {
            this.KeySelector = keySelector;
        }

        public virtual Expression<Func<TSource, TKey>> KeySelector
        {
            get => this.keySelector;
            private set => this.keySelector = value;
        }

        /// <summary>
        /// Orders the items by the key in the descriptor's direction; the query provider sends the
        /// ordering to the store.
        /// </summary>
        public override IQueryable<T> Sort<T>(IQueryable<T> items)
        {
            var source = (IQueryable<TSource>)items;
            return (IQueryable<T>)(this.Direction == System.ComponentModel.ListSortDirection.Ascending
                ? source.OrderBy(this.KeySelector)
                : source.OrderByDescending(this.KeySelector));
        }
    }
}
