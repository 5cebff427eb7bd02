namespace Teltarex.Programming.Validation {
    using System;
    using System.Windows;

    public class DataResource : Freezable {
        #region Constructors

        public DataResource()
            : base() {
        }

        #endregion

        public object BindingTarget {
            get { return this.GetValue(DataResource.BindingTargetProperty); }
            set { this.SetValue(DataResource.BindingTargetProperty, value); }
        }

        // Using a DependencyProperty as the backing store for BindingTarget.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BindingTargetProperty =
            DependencyProperty.Register("BindingTarget", typeof(object), typeof(DataResource),
                                        new UIPropertyMetadata(null));

        protected override Freezable CreateInstanceCore() {
            return (Freezable)Activator.CreateInstance(this.GetType());
        }

        protected sealed override void CloneCore(Freezable sourceFreezable) {
            base.CloneCore(sourceFreezable);
        }
    }
}
