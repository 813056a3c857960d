/*
 * Declares a task contract with one parameterless run method and no result.
 */
namespace CalvaLor
{
	public interface ITask
	{
		void run ();
	}
}
