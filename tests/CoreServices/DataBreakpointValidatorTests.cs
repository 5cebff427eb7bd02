/*
 * Tests the data breakpoint services. A theory sets one optional setting at a time on a write-only
 * breakpoint. It checks that the validator chosen for each target kind returns the expected
 * message and verdict. A fact checks the property dictionary built for the target from a
 * breakpoint's settings. Neither test uses the shared service host.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Debugger.Interop;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.DataBreakpointService;
using Xunit;

namespace Tests.CoreServices
{
    public class DataBreakpointValidatorTests
    {
        /// <summary>
        /// An empty message means the setting was accepted.
        /// </summary>
        private const string Ok = "";

        // Each row sets one setting on a breakpoint on "counter" and gives what the target's validator says.
        [Theory]
        [InlineData(DataBreakpointConfigType.Mega, "mask", Ok)]
        [InlineData(DataBreakpointConfigType.Mega, "size", DataBreakpointConfigValidator.BytecountPropertyIsNotSupported)]
        [InlineData(DataBreakpointConfigType.Mega, "data", DataBreakpointConfigValidator.DatamaskPropertyIsNotSupported)]
        [InlineData(DataBreakpointConfigType.Mega, "condition", DataBreakpointConfigValidator.ConditionPropertyIsNotSupported)]
        [InlineData(DataBreakpointConfigType.XMega, "mask", Ok)]
        [InlineData(DataBreakpointConfigType.XMega, "condition", Ok)]
        [InlineData(DataBreakpointConfigType.XMega, "size", DataBreakpointConfigValidator.BytecountPropertyIsNotSupported)]
        [InlineData(DataBreakpointConfigType.UC3, "size", Ok)]
        [InlineData(DataBreakpointConfigType.UC3, "mask", DataBreakpointConfigValidator.LocationmaskPropertyIsNotSupported)]
        [InlineData(DataBreakpointConfigType.ARM, "condition", DataBreakpointConfigValidator.ConditionPropertyIsNotSupported)]
        [InlineData(DataBreakpointConfigType.Generic, "size", Ok)]
        [InlineData(DataBreakpointConfigType.Generic, "mask", DataBreakpointConfigValidator.LocationmaskPropertyIsNotSupported)]
        [InlineData(DataBreakpointConfigType.SerialUpdi, "none", DataBreakpointConfigValidator.DeviceAndToolCombinationNotSupported)]
        public void EachArchitectureAcceptsOrRefusesASetting(DataBreakpointConfigType type, string setting, string expected)
        {
            var config = new DataBreakpointConfig { ConfigType = type, Location = "counter", AccessMode = DataBreakpointAccessMode.WriteOnly };
            // Only the named setting is set; any other name, such as "none", leaves the config
            // bare, so the SerialUpdi row is refused for the target kind alone.
            switch (setting)
            {
                case "mask": config.LocationMask = 0xFF00; break;
                case "size": config.ByteCount = 2; break;
                case "data": config.DataMask = new DataMask { CompareData = 0x10, CompareDataMask = 0xF0 }; break;
                case "condition": config.Condition = new DataBreakpointCondition { ConditionType = DataBreakpointConditionType.DataEqual, ConditionInput1 = 5 }; break;
            }

            string message;
            // GetValidator chooses by ConfigType, and the out message carries the refusal text,
            // compared against the validator's own constants.
            bool valid = DataBreakpointConfigValidator.GetValidator(config).Validate(out message);
            Assert.Equal(expected, message);
            // Validate must return true exactly when no message came back.
            Assert.Equal(expected == Ok, valid);
        }

        [Fact]
        public void TheTargetGetsTheBreakpointsSettings()
        {
            var breakpoint = new DataBreakpointInfo("counter", 2, DataBreakpointAccessMode.WriteOnly, true);
            breakpoint.Config.DataMask = new DataMask { CompareData = 0x10, CompareDataMask = 0xF0 };
            // The equal pass-count style with count 3 should come out as IgnoreType "equals" and
            // IgnoreCount 3.
            breakpoint.Config.HitCountInfo = new DataBreakpointHitCountInfo { HitCountType = enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_EQUAL, HitCount = 3 };

            // "P1" is the only entry expected in ContextIds.
            Dictionary<string, object> properties = new DataBreakpointPropertyBuilder("P1").GetBreakpointProperties(breakpoint);
            Assert.Equal("counter", properties["Location"]);
            // Assert.Equal compares boxed values here, so the types matter: Size and IgnoreCount
            // must be uint and AccessMode a plain int rather than the enum.
            Assert.Equal(2u, properties["Size"]);
            Assert.Equal((int)DataBreakpointAccessMode.WriteOnly, properties["AccessMode"]);
            // The compare mask 0xF0 becomes Mask and the compare data 0x10 becomes MaskValue, both
            // as ints.
            Assert.Equal(0xF0, properties["Mask"]);
            Assert.Equal(0x10, properties["MaskValue"]);
            Assert.Equal("equals", properties["IgnoreType"]);
            Assert.Equal(3u, properties["IgnoreCount"]);
            Assert.Equal(new List<string> { "P1" }, properties["ContextIds"]);
            // The rest of the id is not fixed, so only its prefix is checked.
            Assert.StartsWith("_data_bp_", breakpoint.Id);
        }
    }
}
