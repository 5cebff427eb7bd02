/*
 * Checks small shared contracts: when a status counts as ok, how old toolchain names gain a
 * language suffix, that cloning a data breakpoint config copies its condition, and how required
 * and optional XML attributes are read. Each test calls the member directly on values built in
 * place.
 */
using System;
using System.Xml.Linq;
using ObvaFen.Framework;
using ObvaFen.Services;
using ObvaFen.Utilities;
using Xunit;

namespace Tests.ObvaFenServices
{
    public class CoreContractsTests
    {
        [Fact]
        public void StatusIsOkBelowAnError()
        {
            // A warning still counts as ok and an error does not; the response overload is
            // expected to be ok for code 0 with Ok and not ok for 41000 with None.
            Assert.True(new Status(1000, StatusSeverity.Warning, "w").IsOk());
            Assert.False(new Status(1000, StatusSeverity.ERROR, "e").IsOk());
            Assert.True(new Status(0, StatusResponse.Ok, "").IsOk());
            Assert.False(new Status(41000, StatusResponse.None, "").IsOk());
        }

        [Fact]
        public void OldToolchainNamesGetTheirLanguage()
        {
            Assert.Equal("com.Teltarex.AVRGCC8.C", ToolchainSelector.GetToolchainNameByOldName("com.Teltarex.AVRGCC8", "C", ""));
            Assert.Equal("com.Teltarex.AVRGCC32.CPP", ToolchainSelector.GetToolchainNameByOldName("com.Teltarex.AVRGCC32", "CPP", ""));
            // A name that already carries a language keeps it, even when a different language is
            // asked for.
            Assert.Equal("com.Teltarex.ARMGCC.C", ToolchainSelector.GetToolchainNameByOldName("com.Teltarex.ARMGCC.C", "CPP", ""));
        }

        [Fact]
        public void ClonedBreakpointConfigSharesNoSettings()
        {
            var config = new DataBreakpointConfig { Location = "x", Condition = new DataBreakpointCondition { ConditionInput1 = 1 } };
            DataBreakpointConfig clone = config.Clone();
            // Changing the clone's condition must leave the original's value at 1, so the clone
            // has to hold its own condition object.
            clone.Condition.ConditionInput1 = 2;
            Assert.Equal(1, config.Condition.ConditionInput1);
            Assert.Equal("x", clone.Location);
        }

        [Fact]
        public void RequiredAttributesMustBeThereOptionalOnesFallBack()
        {
            XElement element = XElement.Parse("<Property Id=\"a\" ReadOnly=\"true\" />");
            Assert.Equal("a", element.AttributeValue("Id"));
            // A missing required attribute throws FormatException, while a missing optional one
            // returns the given default, null included.
            Assert.Throws<FormatException>(() => element.AttributeValue("Name"));
            // ReadOnly is present, so its parsed value true wins over the default false.
            Assert.True(element.OptionalAttributeValue("ReadOnly", false));
            Assert.Equal(3, element.OptionalAttributeValue("Size", 3));
            Assert.Null(element.OptionalAttributeValue("Link", null));
        }
    }
}
