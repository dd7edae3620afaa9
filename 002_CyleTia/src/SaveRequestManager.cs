using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;
using Castle;
using Castle.Utilities;

/// <summary>
/// Syncs the local save folder with the cloud store: it compares versions, downloads and unpacks a
/// newer cloud save, or compresses the folder and uploads it. Status changes drive the UI messages
/// and retry buttons.
/// </summary>
public class SaveRequestManager {
	
	private Castle.cmWebConnection_SableAPI_v2 connection;
	private string filePath;
	//How far along in the save process we are.
	public enum SaveRequestStatus
	{
		NotStarted = 0,
		
		GettingAttempts,
		FailedGetAttempts,
		SuccessWithAttempts,
		
		GettingProgress,
		FailedGettingProgress,
		SuccessWithProgress,
		
		//Saved file received from Sable is written to file.
		SuccessWritingFile,
		FailedWritingFile,
		
		Finished,

		CompressingSavedData,
		SuccessCompressingSavedData,
		FailedCompressingSavedData,
		
		SendingSave,
		FailedSendingSave,
		SuccessSendingSave,
		RetrySendingSave,

		ConnectionFailed,
	}
	private SaveRequestStatus _status;

	public delegate void StatusDelegate (SaveRequestStatus newStatus, string message);
	private string statusMessage = string.Empty;

	public System.DateTime latestServerTime;
	public System.DateTime latestLocalTime;

	public string StatusMessage {
		get{return statusMessage;}
	}

	//Has event checker so I can log every time this changes.
	protected SaveRequestStatus status {
		get{return _status;}
		set{

			switch(value)
			{
			case SaveRequestStatus.GettingAttempts:
				statusMessage = "Checking Valrotia Education for previous attempts.";
				break;
			case SaveRequestStatus.FailedGetAttempts:
				statusMessage = "Previous attempt request failed. Please check your internet connection and try again.";
				break;
			case SaveRequestStatus.SuccessWithAttempts:
				statusMessage = "Previous attempt request successful.";
				break;
			case SaveRequestStatus.GettingProgress:
				statusMessage = "Requesting cloud save data from Valrotia Education.";
				break;
			case SaveRequestStatus.FailedGettingProgress:
				statusMessage = "Cloud save data request failed. Please check your internet connection and try again.";
				break;
			case SaveRequestStatus.SuccessWithProgress:
				statusMessage = "Cloud save data request successful.";
				break;
			case SaveRequestStatus.SuccessWritingFile:
				statusMessage = "Success syncing cloud save data to this device.";
				break;
			case SaveRequestStatus.FailedWritingFile:
				statusMessage = "There was a problem syncing cloud save data to this device.";
				break;
			case SaveRequestStatus.FailedSendingSave:
				statusMessage = "There was a problem syncing cloud save data to this device. Please check your internet connection and try again.";
				break;
			case SaveRequestStatus.ConnectionFailed:
				statusMessage = "Internet Connection has failed.  Please check your internet connection and try again.";
				break;
			case SaveRequestStatus.Finished:
				statusMessage = string.Empty;
				break;
			default:
				statusMessage = string.Empty;
				break;
			}

			Debug.Log("<color=green> SaveRequestManager " + value + " : " + statusMessage + "</color>");

			if(value != _status && OnStatusChange != null)
			{
				OnStatusChange(value, statusMessage);
			}
			// _status is assigned after the change check, so OnStatusChange fires only when the
			// value actually differs. The log line still runs on every assignment.
			_status = value;
		}
	}
	public SaveRequestStatus Status {
		get{return _status;}
	}

	public event StatusDelegate OnStatusChange;

	public SaveRequestManager(Castle.cmWebConnection_SableAPI_v2 connection, string filePath)
	{
		this.connection = connection;
		this.filePath = filePath;
	}
	
	public void InitiateSaveRequest()
	{
		ignore = false;
		status = SaveRequestStatus.GettingAttempts;
		connection.requestDataStoreList(OnGetSavedAttemptsReply);
	}

	public bool ReadyToCloudSave{
		get{
			// Blocks a new cloud save while a download or upload is in flight. Failed, finished
			// and not-started states all allow a save.
			return (
				status != SaveRequestStatus.GettingAttempts &&
				status != SaveRequestStatus.GettingProgress &&
				status != SaveRequestStatus.SuccessWithProgress &&
				status != SaveRequestStatus.CompressingSavedData &&
				status != SaveRequestStatus.SuccessCompressingSavedData &&
				status != SaveRequestStatus.SendingSave &&
				status != SaveRequestStatus.RetrySendingSave
			);
		}    
	}

	public delegate void saveRequestDelegate();
  	public event saveRequestDelegate OnFinished;
  	public event saveRequestDelegate OnFailed;

	/// <summary>
	/// Chooses between downloading the cloud save and keeping the local files. The cloud copy is
	/// fetched when it has a higher attempt ID, or when it has the same ID and a later timestamp.
	/// Ties keep the local files.
	/// </summary>
	void OnGetSavedAttemptsReply(Castle.cmPacket sender, cmSableAPI_v2.ListStoreDataPacketReply reply) {

		// Set by CancelConnections so a reply that arrives after the user cancelled is dropped
		// without changing state.
		if(ignore)
		{
			return;
		}
		
		Debug.Log("Retrieve Data List Sent Packet: " + sender.SendMessage);
		Debug.Log("Retrieve Data List Reply Packet: " + sender.ReplyMessage);

		//Let's just make this a simple if instead of an else.
		//If the request returns a success it means we received a list, and therefore have saved data to retrieve.
		//If the request returns a failure it means we don't have any data to retrieve.
		if (reply.success)
		{
			status = SaveRequestStatus.SuccessWithAttempts;
			Debug.Log(reply.message);
			
			//If we find a message that says our saved data is found...
			if(reply.message == "Saved attempts found")
			{	
				
				//Get the Submission ID for our cloud save file.
				int serverAttempt = System.Convert.ToInt32(reply.packages[0].assignID);
				Debug.Log("ID from cloud: " + serverAttempt);
				
				if(Directory.GetFiles( filePath, "*.xml" ).Length > 0)
				{
					Debug.Log("Local data found.");
					latestLocalTime = GetLatestLocalFilesUniversal(filePath);
					latestServerTime = System.Convert.ToDateTime( reply.packages[0].updatedDate );
					// The result of ToUniversalTime is discarded, so the server time keeps
					// whatever kind Convert.ToDateTime gave it.
					latestServerTime.ToUniversalTime();
					
					// Without sessionInfo.xml there is no local attempt ID, so only the timestamps
					// are compared.
					if(!File.Exists(filePath+Path.DirectorySeparatorChar+"sessionInfo.xml")){
						int comparison = System.DateTime.Compare(latestServerTime, latestLocalTime);
						if( comparison > 0 ){
							// cloud save is newer than local save
							connection.assignAssignmentID(serverAttempt.ToString());
							InitiateGetProgress(serverAttempt.ToString());
						}else{
							//local save is newer that cloud save or they are equal
							status = SaveRequestStatus.Finished;
							if(OnFinished!=null){
								OnFinished();
							}
						}
					}else{
						//If we've zoomed out in the course at all...
						cmSessionInfo session_info;
						session_info = cauSerializer.deserializeFromFile<cmSessionInfo>(filePath+Path.DirectorySeparatorChar+"sessionInfo.xml");
						// An attempt marked "New" has no numeric ID yet, so the dates decide.
						if(session_info.assignment_attempt.Contains("New")){

							int comparison = System.DateTime.Compare(latestServerTime, latestLocalTime);

							
							if( comparison > 0 ){
								// cloud save is newer than local save
								connection.assignAssignmentID(serverAttempt.ToString());
								InitiateGetProgress(serverAttempt.ToString());
							}else{
								//local save is newer that cloud save or they are equal
								status = SaveRequestStatus.Finished;
								if(OnFinished!=null){
									OnFinished();
								}
								dtManager dataTable = dtManager.getDTManager();
								string data = latestLocalTime.ToLocalTime().ToString("g");
								dataTable.getText("Login.WelcomeSable.SaveDate").RawValue = data;
							}
						}
						//If we've zoomed in in the course, the session's attempt will only have it's assignment ID set.
						else{


							int locAssAttempt = 0;
							// If the attempt is not numeric, TryParse fails and the code falls
							// through to the last branch, which keeps the local files.
							bool isNumerical = int.TryParse(session_info.assignment_attempt,out locAssAttempt);
							Debug.Log("ID from local files: " + locAssAttempt);

							//cloud save is a newer revision than local save
							if(isNumerical && locAssAttempt < serverAttempt)
							{
								connection.assignAssignmentID(serverAttempt.ToString());
								InitiateGetProgress(serverAttempt.ToString());
							}
							//cloud save is the same revision as the local save, compare dates.
							else if(isNumerical && locAssAttempt == serverAttempt)
							{
								Debug.Log(string.Format("server time: {0} vs. local time: {1}", latestServerTime.ToString(), latestLocalTime.ToString() ) );
								int comparison = System.DateTime.Compare(latestServerTime, latestLocalTime);

								if( comparison > 0 ){
									// cloud save is newer than local save
									connection.assignAssignmentID(serverAttempt.ToString());
									InitiateGetProgress(serverAttempt.ToString());
								}else{
									//local save is newer that cloud save or they are equal
									status = SaveRequestStatus.Finished;
									if(OnFinished!=null){
										OnFinished();
									}
									dtManager dataTable = dtManager.getDTManager();
									string data = latestLocalTime.ToLocalTime().ToString("g");
									dataTable.getText("Login.WelcomeSable.SaveDate").RawValue = data;
								}
							}
							//cloud save is an older revision than the local save
							else{
								status = SaveRequestStatus.Finished;
								if(OnFinished!=null){
									OnFinished();
								}
								dtManager dataTable = dtManager.getDTManager();
								string data = latestLocalTime.ToLocalTime().ToString("g");
								dataTable.getText("Login.WelcomeSable.SaveDate").RawValue = data;
							}
						}
					}
					
				}
				else
				{
					Debug.Log("No local data found.");
					InitiateGetProgress(serverAttempt.ToString());
				}
				
			}
			else
			{
				status = SaveRequestStatus.Finished;
				if(OnFinished!=null){
					OnFinished();
				}
			}
		}
		else
		{
			status = SaveRequestStatus.FailedGetAttempts;
			if(OnFailed!=null){
				OnFailed();
			}
		}
	}

	/// <summary>
	/// Returns the newest LastWriteTime among the *.xml files in dirPath. With no files it returns
	/// default(DateTime), which any server time will beat.
	/// </summary>
	private System.DateTime GetLatestLocalFilesUniversal(string dirPath){
		DirectoryInfo d = new DirectoryInfo(dirPath);
		
		FileInfo[] Fi = d.GetFiles("*.xml");
		
		System.DateTime latestTime = new System.DateTime();
		for(int i = 0; i < Fi.Length; i++)
		{
			Debug.Log(string.Format("name: {2} file time: {0} vs. new time: {1}", latestTime.ToString(), Fi[i].LastWriteTime.ToString(), Fi[i].Name ));
			int comparison = System.DateTime.Compare(latestTime, Fi[i].LastWriteTime);
			if( comparison < 0 )
			{
				latestTime = Fi[i].LastWriteTime;
			}
		}
		// The return value is discarded, so the result stays in local time.
		latestTime.ToUniversalTime();
		return latestTime;
	}

	/// <summary>
	/// This calls on Sable to send us our previously saved data.
	/// </summary>
	/// <param name="assignID">Assignment ID to retrieve</param>
	private void InitiateGetProgress(string assignID)
	{
		status = SaveRequestStatus.GettingProgress;
		// Called again here because the retry path in OnRetryFailedClick reaches this method
		// without going through the assign calls in the reply handler.
		connection.assignAssignmentID (assignID);
		connection.loadFromDataStore(assignID, OnGetProgressReply);
	}

	/// <summary>
	/// Handles the saved data response from Sable.
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="reply"></param>
	void OnGetProgressReply (Castle.cmPacket sender, cmSableAPI_v2.RetrieveDatePacketReply reply) {

		if(ignore)
		{
			return;
		}
		
		if(reply.success)
		{
			status = SaveRequestStatus.SuccessWithProgress;

			// reply.assignID is used in a file name, so the name is checked below before anything
			// is written.
			string savedName = "ServerRetreivedData_" + reply.assignID + ".cecf";

			//the data packet will be empty if no practice exists
			if(reply.data != string.Empty && !IsPlainFileName(savedName))
			{
				status = SaveRequestStatus.FailedWritingFile;
				Debug.LogError("get_progress data reply has an invalid assignID: " + reply.assignID);
				if(OnFinished!=null){
					OnFinished();
				}
			}
			else if(reply.data != string.Empty)
			{
				byte[] written_data = Convert.FromBase64String(reply.data);
				// The archive is written to the parent of filePath, because DecompressSavedData
				// empties filePath itself.
				string savedPath = filePath + System.IO.Path.DirectorySeparatorChar + ".." + System.IO.Path.DirectorySeparatorChar + savedName;
				using(var fileStream = new FileStream(savedPath, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					fileStream.Write(written_data, 0, written_data.Length);
				}

				// Unpacking is deferred to the next frame update, and OnFinished runs only after
				// it, so listeners see the new files.
				cuiWindowManager_Unity.get().OnNextFrameUpdate += ()=>{
					DecompressSavedData(savedPath);
					if(OnFinished!=null){
						OnFinished();
					}
				};
			}
			else
			{
				status = SaveRequestStatus.FailedWritingFile;
				Debug.LogError("get_progress data reply has no data!");
				if(OnFinished!=null){
					OnFinished();
				}
			}
			
		}
		else
		{
			status = SaveRequestStatus.FailedGettingProgress;
			if(OnFailed!=null){
				OnFailed();
			}
		}
	}

	/// <summary>
	/// Rejects names that contain separators or invalid characters, or that differ from their own
	/// file-name part. This keeps the written file inside the parent folder.
	/// </summary>
	private static bool IsPlainFileName(string name){
		return name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 &&
			name.IndexOf(Path.DirectorySeparatorChar) < 0 &&
			name.IndexOf(Path.AltDirectorySeparatorChar) < 0 &&
			name == Path.GetFileName(name);
	}

	private void DecompressSavedData(string fileToDecompress){
		// Deletes every file in filePath before unpacking, so leftover local files cannot mix with
		// the cloud copy. Subfolders are not touched.
		DirectoryInfo di = new DirectoryInfo(filePath);
		
		foreach(FileInfo file in di.GetFiles())
		{
			File.Delete(file.FullName);
		}

		CompressionHelper.DecompressToDirectory(fileToDecompress, filePath);

		status = SaveRequestStatus.SuccessWritingFile;
	}

	/// <summary>
	/// Runs synchronously on the calling thread, or on a later frame while another owner holds the
	/// directory lock. The threaded subclass overrides this to hand the work to its worker.
	/// </summary>
	protected virtual void CompressSavedData(string directoryToCompress, string saveLocation){
		if (tryLockDirectory (this)) {
			CompressionHelper.CompressDirectory (directoryToCompress, saveLocation);
			status = SaveRequestStatus.SuccessCompressingSavedData;
			OnFinishCompression (saveLocation);
			tryUnlockDirectory (this);
		} else {
			cuiWindowManager_Unity.get().OnNextFrameUpdate += ()=>CompressSavedData(directoryToCompress, saveLocation);
		}
	}

	/// <summary>
	/// Re-entrant for the same owner. A null owner never gets the lock.
	/// </summary>
	public virtual bool tryLockDirectory(object owner){
		if(owner != null){
			if(!LockDirectory || owner == LockDirectory_Owner){
				LockDirectory = true;
				LockDirectory_Owner = owner;
				return true;
			}
		}
		return false;
	}		
	public virtual bool tryUnlockDirectory(object owner){
		if(owner == LockDirectory_Owner){
			LockDirectory = false;
			LockDirectory_Owner = null;
			return true;
		}
		return false;
	}

	protected bool LockDirectory;
	protected object LockDirectory_Owner;

	public bool InitiateCloudSave(){

		if(!ReadyToCloudSave){
			return false;
		}

		if(connection != null){
			status = SaveRequestStatus.CompressingSavedData;

			Debug.LogError("InitiateCloudSave convert to session deserialize. assignID= "+connection.AssignmentID);
			// Uploads need a real assignment ID. Empty, "None" and IDs containing "New" are all
			// refused.
			if(connection.AssignmentID != null && 
			   connection.AssignmentID != string.Empty &&
			   connection.AssignmentID != "None" &&
			   !connection.AssignmentID.Contains("New")){
				
				string[] searchval = filePath.Split(System.IO.Path.DirectorySeparatorChar);
				// Example: for filePath "a/b/Save" and ID 42, the archive goes to
				// "a/b/Save/../Save.CompressedSave_42.cecf".
				string savePath = filePath + System.IO.Path.DirectorySeparatorChar + ".." + System.IO.Path.DirectorySeparatorChar + searchval[searchval.Length-1] +".CompressedSave_"+ connection.AssignmentID +".cecf";
				Debug.Log("savepath: " + savePath);
				CompressSavedData(filePath, savePath);
				return true;
			}else{
				status = SaveRequestStatus.FailedSendingSave;
				Debug.LogError("Cannot CloudSave. No AssignmentID yet. Canceling upload.");
				return false;
			}
		}else{
			status = SaveRequestStatus.ConnectionFailed;
			Debug.LogError("Cannot CloudSave. Connection == null");
			return false;
		}
	}

	/// <summary>
	/// While a retry wait is running, no upload is queued from here.
	/// </summary>
	protected void OnFinishCompression(string savePath){
		if(!retrying){
			// The upload is moved onto the update loop, because this method can be reached from
			// the compression thread.
			cuiWindowManager_Unity.get().OnUpdateOnce += ()=>{
				StreamFileToConnection (savePath);
			};
		}
	}

	private void StreamFileToConnection(string savePath){
		if(File.Exists(savePath)){
			byte[] data = File.ReadAllBytes(savePath);
			
			string toSend = System.Convert.ToBase64String(data);
			
			status = SaveRequestStatus.SendingSave;
			connection.saveToDataStore(connection.AssignmentID, toSend, OnSaveProgressReply);
		}else{
			Debug.LogError(savePath + " does not exist. Cannot StreamFileToConnection.");
		}
	}

	//This delegate handles Sable's reply back to our save_progress packet, sent with a user ID and Submission ID
	void OnSaveProgressReply (Castle.cmPacket sender, cmSableAPI_v2.StoreDatePacketReply reply) {
		
		if(reply.success)
		{
			//we are done submitting to Cloud
			status = SaveRequestStatus.SuccessSendingSave;
		}
		else
		{
			Debug.Log("saveToDataStore Sent Packet: " + sender.SendMessage);
			Debug.Log("saveToDataStore Reply Packet: " + sender.ReplyMessage);
			status = SaveRequestStatus.FailedSendingSave;
		}
	}

	//If Sable sends back a failure on our initial save_data request, this is the handler where we recieve the failure.
	
	public void OnRetryFailedClick(cuiButton sender)
	{
		// Only the two download failures can be retried from here. Other states ignore the click.
		switch(status)
		{
		case SaveRequestStatus.FailedGetAttempts:
			InitiateSaveRequest();
			break;
		case SaveRequestStatus.FailedGettingProgress:
			InitiateGetProgress(connection.AssignmentID);
			break;
		}
	}

	private IEnumerator RetryFailedSaveSubmission(Castle.Utilities.CoroutineAgentInterface sender, System.Object param = null){

		status = SaveRequestStatus.RetrySendingSave;
		retrying = true;
		yield return new WaitForSeconds(5.0f);
		retrying = false;
		InitiateCloudSave();
		ignore = false;
	}

	private bool retrying;
	private bool ignore;
	
	public void CancelConnections(cuiButton sender)
	{
		// Replies to the requests cancelled here are dropped; the next save request takes replies
		// again, and a cloud save may start.
		ignore = true;
		status = SaveRequestStatus.Finished;
		if(OnFinished != null)
		{
			OnFinished();
		}
	}
}
