
/*
 * A text entry with a UID, a raw value, a resolved value and a DOM, linked to the manager set
 * through setManager. Listeners attach through the event or addOnValueChangeDelegate, and isValid
 * comes from dtAliasable.
 */
namespace Castle
{
	public interface dtTextInterface : dtAliasable
	{
		/// <summary>
		/// When no priority is given, prio defaults to VERBOSE.
		/// </summary>
		void                            fileEvent( cmEvent.EventPriority prio = cmEvent.EventPriority.VERBOSE );
		void                            addOnValueChangeDelegate( Defines.SetStringDelegate func );
		string                          getUID();
		dtTextData                      getTextData();
		bool                            isLocal();
		string                          RawValue { get; set; }
		string                          Value { get; }
		string                          DomValue { get; }
		TextDOM                         Dom { get; }
		dtManager                       Manager { get; }
		bool                            AllowReferences { get; set; }
		void                            setManager( dtManager mgr );
		event Defines.SetStringDelegate OnValueChange;
	} //end dtTextInterface
}
