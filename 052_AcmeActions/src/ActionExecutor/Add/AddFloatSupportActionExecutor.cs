/*
 * Sets an extra C compiler flag string for floating-point support in every build configuration of
 * a project. Execute gets the toolchain object from the project and passes
 * AddMiscOptionsForFloatingSupport to ModifyAllConfigurations, which calls it with each
 * configuration's properties.
 */
using Acme.Actions.ActionInfo.Add;
using ObvaFen.Extensibility.Toolchain;
using System;
using EnvDTE;
using System.Collections.Generic;



namespace Acme.Actions.ActionExecutor.Add
{
    public class AddFloatSupportActionExecutor : ComponentActionExecutor
    {
        private AddFloatSupportActionInfo _addFloatsupportActionInfo;
        public AddFloatSupportActionExecutor(AddFloatSupportActionInfo useNewlibActionInfo)
        {
            _addFloatsupportActionInfo = useNewlibActionInfo;
        }
        public override void Execute(Object projectObject)
        {
            try
            {
                dynamic toolchain = ((Project)projectObject).Object ;
                // Any failure from the cast or the dynamic calls is rethrown as a plain Exception
                // that carries only the original message.
                toolchain.ConfigurationManager.ModifyAllConfigurations(new Action<object>(AddMiscOptionsForFloatingSupport));
            }
            catch(Exception e)
            {
                throw new Exception("Failed to set linker option 'UseNewlibNano' "+ e.Message);
            }
        }

        private void AddMiscOptionsForFloatingSupport(dynamic configProperties)
        {
            dynamic toolchainOptions = configProperties.ToolchainOptions;
            // The 'as' cast gives null when the C compiler options are not CompilerOptions, and
            // the flags are then left unset.
            CompilerOptions options = toolchainOptions.CCompiler as CompilerOptions;

            if (options != null)
            {
                // Replaces any existing value of this key rather than appending to it; the new
                // value is a one-element list whose single string holds all three flags.
                options.OtherProperties["armgcc.compiler.miscellaneous.OtherFlags"] = new List<string> { "-std=gnu99 -mfloat-abi=softfp -mfpu=fpv4-sp-d16" };
            }

            // Assigns the edited options back so this configuration takes the change.
            configProperties.ToolchainOptions = toolchainOptions;
        }
    }
}
