/*
 * Declares a single Release method that builtin script objects implement.
 */
namespace oz.script.js.builtin
{
	public interface IBuiltinObject
	{
		void Release();
	}
}
