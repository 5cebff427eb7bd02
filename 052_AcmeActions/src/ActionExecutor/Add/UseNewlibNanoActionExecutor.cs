/*
 * Sets the armgcc linker property UseNewlibNano to True through the project's configuration
 * manager, passing SetUseNewlibNano as the callback for ModifyAllConfigurations. Any error raised
 * along the way is rethrown with a fixed message.
 */
using Acme.Actions.ActionInfo.Add;
using System;
using System.Collections.Generic;
using ObvaFen.Extensibility.Toolchain;
using EnvDTE;

namespace Acme.Actions.ActionExecutor.Add
{
    public class UseNewlibNanoActionExecutor : ComponentActionExecutor
    {
        private UseNewlibActionInfo _useNewlibActionInfo;

        public UseNewlibNanoActionExecutor(UseNewlibActionInfo useNewlibActionInfo)
        {
            _useNewlibActionInfo = useNewlibActionInfo;
        }

        /// <summary>
        /// Makes changes to project file for linker option UseNewlibNano
        /// </summary>
        public override void Execute(object projectObject)
        {
            try
            {
                var project = ((Project)projectObject).Object as dynamic;
                // The method group is wrapped in Action<object> because a method group cannot be
                // passed as an argument to a dynamically bound call.
                project.ConfigurationManager.ModifyAllConfigurations(new Action<object>(this.SetUseNewlibNano));
            }
            catch (Exception ex)
            {
                // Any failure, including runtime binder errors from the dynamic calls, comes out
                // as a plain Exception whose text is the fixed prefix followed by the inner
                // message.
                throw new Exception("Failed to set linker option 'UseNewlibNano' " + ex.Message);
            }
        }

        /// <summary>
        /// Sets UseNewlibNano property
        /// </summary>
        private void SetUseNewlibNano(dynamic configProperties)
        {
            dynamic toolchainOptions = configProperties.ToolchainOptions as dynamic;
            // The as cast yields null when Linker is not a LinkerOptions, so that configuration
            // gets no linker change.
            var linkerOption = toolchainOptions.Linker as LinkerOptions;
            if (null != linkerOption)
            {
                linkerOption.OtherProperties["armgcc.linker.general.UseNewlibNano"] = new List<string>() { "True" };
            }

            // The toolchain options are assigned back to the configuration even when the linker
            // was left unchanged.
            configProperties.ToolchainOptions = toolchainOptions;
        }
    }
}
