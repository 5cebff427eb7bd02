namespace ObvaFen.Extensibility.Toolchain
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Represents the options common to every tool. Use property pages to allow users to
    /// modify these using user interface.
    /// </summary>
    [ComVisible(true)]
    public class OptionsBase
    {
        /// <summary>
        /// On top of the above properties provided, some toolchains may support additional properties.
        /// For e.g. the AVR8 support "InterruptProlongation" which is a very specific option;
        /// while it is *possible* to ignore all known values and attempt to pass unknown values to the
        /// toolchain, it becomes a very difficult task for Teltarex Studio to remember all the. This option
        /// is best taken care of 1) internally or 2) passed back to the toolchain as is *always*.
        /// 
        /// For options that are toolchain-specific and NOT are supported, use this property to save it separately
        /// for e.g. AVR8 would save Interrupt Prolongation here:-
        /// 
        /// private static readonly string INTERRUPT_PROLONGATION = "-mint-prolongation=";
        /// //Inside AssemblerToolchain's ToolchainOptions' Dictionary&lt;string, List&gt;CommonOptions here
        /// this.Assembler.CommonOptions.Add(INTERRUPT_PROLONGATION + keyValue);
        /// //Inside our XAML:-
        /// &lt;Window.Resources&gt;
        /// &lt;ValueConversionClasses:EnumValueConverters x:Key="PowerPort" EnumType="local:Enums+PowerPorts" /&gt;
        /// &lt;ValueConversionClasses:EnumValueConverters x:Key="InterruptProlongationType" EnumType="local:Enums+InterruptProlonogationTypes" /&gt;
        /// &lt;XmlDataProvider x:Key="XmlParsedInterrupt" d:IsDataSource="True" XmlSerializer.TypeName="XMLFileLibraries.ICData.VectorData" XPath="VectorData/InterruptVectors" /&gt;
        /// &lt;XmlDataProvider x:Key="TargetPowerRequiredData" d:IsDataSource="True" XmlSerializer.TypeName="XMLFileLibraries.ICData.TargetPowerData" XPath="TargetPowerData/Ports" /&gt;
        /// &lt;/Window.Resources&gt;
        /// &lt;ComboBox Grid.Column="1" Grid.Row="4" Width="160" Height="23" HorizontalAlignment="Left" Margin="2,0,0,0" FontFamily="Segoe UI" VerticalContentAlignment="Center"
        ///          Name="InterruptProlongation" SelectedValuePath="Tag" SelectedValue="{Binding Path=CommonOptions['-mint-prolongation='][0], Converter={StaticResource PowerPort}}" SelectedItem="{Binding Mode=TwoWay}"&gt;
        /// &lt;ComboBoxItem Tag="{x:Static Editor:InterruptProlonogationTypes.On}"&gt;&lt;TextBlock Text="On"&gt;&lt;/TextBlock&gt;&lt;/ComboBoxItem&gt;
        /// &lt;ComboBoxItem Tag="{x:Static Editor:InterruptProlonogationTypes.Off}"&gt;&lt;TextBlock Text="Off"&gt;&lt;/TextBlock&gt;&lt;/ComboBoxItem&gt;
        /// &lt;/ComboBox&gt;
        /// Note that the above XAML is taken from existing toolchains (even v1) where they used CommonOptions instead of OtherOptions.
        /// </summary>
        private Dictionary<string, IList<string>> OtherProperties_ = new Dictionary<string, IList<string>>();

        /// <summary>
        /// The constructor is protected although the class is not abstract, so only subclasses
        /// create instances.
        /// </summary>
        protected OptionsBase()
        {
        }

        /// <summary>
        /// The initial dictionary's default comparer makes key lookups case-sensitive. Indexing a
        /// key that is absent throws KeyNotFoundException.
        /// </summary>
        public virtual IDictionary<string, IList<string>> OtherProperties
        {
            get
            {
                return OtherProperties_;
            }
            set
            {
                // Assign a Dictionary<string, IList<string>>; any other IDictionary is stored as
                // null.
                OtherProperties_ = value as Dictionary<string, IList<string>>;
            }
        }

        /// <summary>
        /// Use this string field to allow user to specify additional options
        /// that will be appended to the command line and thus passed down to the toolchain
        /// as they are.
        /// </summary>
        public virtual string MiscellaneousSettings
        {
            // Null until set. Nothing here validates or splits the text.
            get;
            set;
        }

        public virtual string CommandLine
        {
            get;
            private set;
        }

        /// <summary>
        /// The base returns the command unchanged. Subclasses override this to rewrite it.
        /// </summary>
        public virtual string ProcessCommandLineOptions(string command)
        {
            return command;
        }
    }
}
