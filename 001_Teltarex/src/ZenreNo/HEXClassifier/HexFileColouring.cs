/*
 * Defines the field kinds of a hex record line and a Parser contract that splits one snapshot line
 * into classified spans.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Text;
using Parsers = System.Collections.Generic.Dictionary<
                    System.String,
                    ZenreNo.HEXClassifier.Parser>;

namespace ZenreNo.HEXClassifier
{
    using System;

    /// <summary>
	/// Specifies the type of a <see cref="SpanClassification" />.
	/// </summary>
	internal enum TokenEntryTypes
	{
		START_CODE,
		BYTE_COUNT,
		ADDRESS,
		RECORD_TYPE,
		DATA,
		CHECKSUM,
		CHECKSUM_BAD,
	}

    internal interface Parser
    {
        IEnumerable<SpanClassification> Parse(ITextSnapshotLine line);
        /// <summary>
        /// Maps each field kind to the classifier type name used for it.
        /// </summary>
        Dictionary<TokenEntryTypes, String> ClassifierTypeNames { get; }
    }

    internal struct SpanClassification
    {
        public TokenEntryTypes Entry;
        public SnapshotSpan Span;
    }
}
