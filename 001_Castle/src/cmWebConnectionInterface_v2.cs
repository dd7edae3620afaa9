namespace Castle
{
	/// <summary>
	/// The cloud data store of a SABLE v2 connection: list the saved attempts, save one, load one.
	/// Each reply goes to the delegate given with the call.
	/// </summary>
	public interface cmWebConnectionInterface_v2
	{
		void requestDataStoreList(cmWebConnection_SableAPI_v2.ReplyDataStoreListDelegate del);
		void saveToDataStore(string assignment_attempt_id, string data, cmWebConnection_SableAPI_v2.ReplyDataStoreDelegate del);
		void loadFromDataStore(string assignment_attempt_id, cmWebConnection_SableAPI_v2.ReplyDataRetrieveDelegate del);
	}
}
