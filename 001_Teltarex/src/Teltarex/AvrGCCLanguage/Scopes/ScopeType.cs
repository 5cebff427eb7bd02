/*
 * Lists four scope kinds: file, function, block and function prototype.
 */
namespace Teltarex.AvrGCCLanguage.Scopes {
	public enum ScopeType {
		File,
		Function,
		Block,
		FunctionPrototype
	}
}
