namespace Eldalor.DevStore.Client.Component
{
    using Microsoft.VisualStudio.ExtensionsExplorer;
    using Properties;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;

    /// <summary>
    /// Enables sorting of the results of the Extensions filter
    /// </summary>
    internal abstract class ExpressionSortDescriptor : IVsSortDescriptor, IComparer
    {
        private System.ComponentModel.ListSortDirection direction;
        private Type keyType;
        private Type sourceType;
        private string name;

        protected ExpressionSortDescriptor(string name, Type sourceType, Type keyType, System.ComponentModel.ListSortDirection direction)
        {
            this.Name = name;
            this.SourceType = sourceType;
            this.KeyType = keyType;
            this.Direction = direction;
        }

        public virtual System.ComponentModel.ListSortDirection Direction
        {
            get => this.direction;
            private set => this.direction = value;
        }

        public virtual Type KeyType
        {
            get => this.keyType;
            private set => this.keyType = value;
        }

        public virtual Type SourceType
        {
            get => this.sourceType;
            private set => this.sourceType = value;
        }

        public string Name
        {
            get => this.name; set => this.name = value;
        }

        /// <summary>
        /// The base performs no ordering and returns the query as it is; the typed descriptor orders
        /// by its key. Compare reports every pair as equal.
        /// </summary>
        public virtual IQueryable<T> Sort<T>(IQueryable<T> items)
        {
            return items;
        }

        public int Compare(object x, object y)
        {
            return 0;
        }

        /// <summary>
        /// Returns Name, so a sort option shows by its name wherever it is displayed as text.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
