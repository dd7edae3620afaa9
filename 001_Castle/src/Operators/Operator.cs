/*
 * Input operators test an event, create an instance for it, begin and end; window variants add a
 * target.
 */
namespace Castle.Operators {
	public interface Operator {
		bool valid( cuiInputEvent ev );
		Operator create( cuiInputEvent ev );
		string Title { get; }
		void begin();
		void end();
	}

	public interface WindowOperator : Operator {
		bool valid( cuiInputEvent ev, cuiWindow window );

		new WindowOperator create( cuiInputEvent ev, cuiWindow target );
	}
}
