using System;

namespace ProjectImporter.Core.Framework
{
    /// <summary>
    /// Holds a value together with a flag saying whether one was given; a null passed to the
    /// constructor still counts as a value.
    /// </summary>
    public class Option<T>
    {
        //The actual value
        T _value;

        //Whether a value has been assigned
        internal bool HasValue;

        /// <summary>
        /// Returns the default of T when HasValue is false, so callers check HasValue first.
        /// </summary>
        internal T Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Option()
        {
            HasValue = false;
        }

        /// <summary>
        /// Constructor for the option.
        /// Stores the given value and marks the option as having a value.
        /// </summary>
        /// <param name="value"></param>
        public Option(T value)
        {
            try
            {
                _value = value;
                HasValue = true;
            }
            catch (Exception)
            {

            }
        }
    }

    /// <summary>
    /// Convenient class to 
    /// avoid defining type variable just for the sake of instantiation.
    /// Such as, "Option<string> option = new Option<string>("Hello");" can be 
    /// written as "var option = Option.Create("Hello");"
    /// </summary>
    public class Option
    {
        public static Option<T> Create<T>(T t)
        {
            return new Option<T>(t);
        }
    }
}
