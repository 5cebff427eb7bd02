namespace Eldalor.DevStore.Client
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Diagnostics;
    using System.Linq;
    using System.Collections.Generic;
    using System.Linq.Expressions;

    /// <summary>
    /// Provides validation and notification services for view models.
    /// </summary>
    [DebuggerStepThrough]
    public abstract partial class ViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private Dictionary<string, Tuple<PropertyDescriptor, ValidationAttribute[]>> validators;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged =  (sender, args) => { };

        /// <summary>
        /// Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyExpresion">A lambda expression representing the property that’s changed.</param>
        /// <example>
        /// The following example shows how to raise the changed event:
        /// <code>
        /// RaiseChanged(() => Foo);
        /// </code>
        /// </example>
        protected virtual void RaiseChanged<TProperty>(Expression<Func<TProperty>> propertyExpresion)
        {
            this.RaiseChanged(this.PropertyChanged, propertyExpresion);
        }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        public virtual bool IsValid
        {
            // Valid means every validation attribute on every property passes; Error joins all
            // failures.
            get { return string.IsNullOrEmpty(this.Error); }
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        public virtual string Error
        {
            get
            {
                var results =
                    from info in this.GetValidators().SelectMany(info => info.Item2, (info, validator) => new { info, validator })
                    where !info.validator.IsValid(info.info.Item1.GetValue(this))
                    select info.validator.FormatErrorMessage(info.info.Item1.Name);

                // Messages are joined by line breaks; with no failures the result is empty.
                return string.Join(Environment.NewLine, results.ToArray());
            }
        }

        private void EnsureValidators()
        {
            // Validators are read once per instance and cached, so attributes added later are not
            // seen.
            if (this.validators == null)
            {
                // Only properties carrying at least one ValidationAttribute are kept, keyed by
                // property name.
                this.validators = TypeDescriptor.GetProperties(this).Cast<PropertyDescriptor>()
                    .Select(property => new { property, validators = property.Attributes.OfType<ValidationAttribute>().ToArray() })
                    .Where(a => a.validators.Length != 0)
                    .Select(a => new Tuple<PropertyDescriptor, ValidationAttribute[]>(a.property, a.validators))
                    .ToDictionary(propInfo => propInfo.Item1.Name);
            }
        }

        private ICollection<Tuple<PropertyDescriptor, ValidationAttribute[]>> GetValidators()
        {
            this.EnsureValidators();
            return this.validators.Values;
        }

        private Tuple<PropertyDescriptor, ValidationAttribute[]> GetValidators(string columnName)
        {
            this.EnsureValidators();
            Tuple<PropertyDescriptor, ValidationAttribute[]> validators;
            // An unknown or unvalidated property name gives null rather than throwing.
            this.validators.TryGetValue(columnName, out validators);
            return validators;
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event for the given property.
        /// </summary>
        public virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var evtArgs = new PropertyChangedEventArgs(propertyName);
            var handler = this.PropertyChanged;
            if(handler != null) handler(this, evtArgs);
        }
    }
}
