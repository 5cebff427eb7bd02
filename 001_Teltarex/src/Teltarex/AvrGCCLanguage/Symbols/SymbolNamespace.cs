/*
 * Names four symbol namespaces: label, tag, member and normal identifiers.
 */
namespace Teltarex.AvrGCCLanguage.Symbols {
	public enum SymbolNamespace {
		Label,
		Tag,
		Member,
		Normal
	}
}
