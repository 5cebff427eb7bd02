using System;

namespace Eldalor.DevStore.Client
{
    /// <summary>
    /// Indicates a which named imports must be bind against this property or parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = false)]
    public class WithTypeAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WithTypeAttribute"/> class.
        /// </summary>
        public WithTypeAttribute() 
            : this(null, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WithTypeAttribute"/> class.
        /// </summary>
        /// <param name="contractName">Name of the contract.</param>
        public WithTypeAttribute(string contractName) 
            : this(contractName, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WithTypeAttribute"/> class.
        /// </summary>
        /// <param name="contractType">Type of the contract.</param>
        public WithTypeAttribute(Type contractType) 
            : this(null, contractType) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WithTypeAttribute"/> class.
        /// </summary>
        /// <param name="contractName">Name of the contract.</param>
        /// <param name="contractType">Type of the contract.</param>
        public WithTypeAttribute(string contractName, Type contractType)
        {
            ContractName = contractName;
            ContractType = contractType;
        }

        /// <summary>
        /// Name of the specific contract.
        /// </summary>
        public virtual string ContractName { get;private set; }

        /// <summary>
        /// Type of the specific contract.
        /// </summary>
        public virtual Type ContractType { get; private set; }
    }
}
