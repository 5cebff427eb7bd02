/*
 * Builds a property's validation text: the indexer gets the name's validators, reads the current
 * value once and joins the messages of every validator that rejects it.
 */
namespace Eldalor.DevStore.Client
{
    using System;
    using System.Linq;

    public abstract partial class ViewModel
    {
        /// <summary>
        /// The failed validation messages of one property, joined by line breaks.
        /// </summary>
        public virtual string this[string columnName]
        {
            get
            {
                var info = this.GetValidators(columnName);
                // Names without validators report no error.
                if (info == null)
                    return string.Empty;

                var value = info.Item1.GetValue(this);
                return string.Join(Environment.NewLine, info.Item2.Where(v => !v.IsValid(value)).Select(v => v.FormatErrorMessage(info.Item1.Name)).ToArray());
            }
        }
    }
}
