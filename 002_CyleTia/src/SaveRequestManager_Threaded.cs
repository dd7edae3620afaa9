/*
 * Moves save compression onto a background thread. The override only records the paths and raises
 * a flag. The worker loop polls every 500 ms, and when the flag is up and it holds the directory
 * lock, it compresses, sets the status and starts the upload step. Status changes raised from it
 * run on the worker thread.
 */
using UnityEngine;
using System;
using System.Threading;
using Castle;
using Castle.Utilities;

public class SaveRequestManager_Threaded : SaveRequestManager
{
	private bool compress = false;
	private string directoryToCompress = string.Empty;
	private string saveLocation = string.Empty;
	private DateTime startTime;

	protected Thread thread;
	
	public SaveRequestManager_Threaded(Castle.cmWebConnection_SableAPI_v2 connection, string filePath) : base(connection, filePath) {
		thread = new Thread (new ParameterizedThreadStart (loop));
		thread.Name = "SaveCompression";
		thread.Priority= ThreadPriority.BelowNormal;
		thread.IsBackground = true;
		thread.Start ();
	}

	void loop(object param){
		while (true) {
			if(compress && tryLockDirectory(this)){
				try{
					ThreadCompressSavedData();
				}catch(Exception e){
					Debug.LogException(e);
					// A failed compression clears the flag, so it is not retried until
					// CompressSavedData is called again.
					status = SaveRequestStatus.FailedCompressingSavedData;
					compress = false;
				}finally{
					// The lock is released in finally, so it is freed even when compression
					// throws.
					tryUnlockDirectory(this);
				}
			}else{
				Thread.Sleep (500);
			}
		}
	}

	protected override void CompressSavedData(string directoryToCompress, string saveLocation){
		Debug.Log ("CompressSavedData Thread");

		this.directoryToCompress = directoryToCompress;
		this.saveLocation = saveLocation;

		// Work starts within about 500 ms, once the worker wakes and gets the lock.
		compress = true;
	}

	private void ThreadCompressSavedData()
	{
		startTime = DateTime.Now;
		CompressionHelper.CompressDirectory(directoryToCompress, saveLocation);
		Debug.Log("Cloud Save Compression took " + DateTime.Now.Subtract( startTime ).TotalSeconds + " seconds.");
		status = SaveRequestStatus.SuccessCompressingSavedData;
		OnFinishCompression(saveLocation);

		compress = false;
	}
}
