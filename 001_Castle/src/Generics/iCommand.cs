/*
 * State-function commands and signature, plus an undoable action contract with apply and finalize.
 */
namespace Castle.Generics
{
	public enum StateMachineCommand { ENTER, UPDATE, EXIT };
	public delegate void StateFunction(StateMachineCommand command, object obj);

	public interface iAction
	{
		void undo();
		void apply();
		void applyImmediate();
		void finalize();
	} //end iAction
}
