using System;

/// <summary>
/// Writes bytes to a file from a worker thread, creating any missing folders first, then reports
/// success through the callback.
/// </summary>
public class AsyncTaskWriteBytesToFile : AsyncTask
{
	private byte[] bytes;
	private string absFilePath;

	private Action<bool> actionOnFinishTask;

	public AsyncTaskWriteBytesToFile(byte[] p_bytes, string p_absFilePath, Action<bool> p_actionOnFinishTask)
	{
		this.bytes = p_bytes;
		this.absFilePath = p_absFilePath;
		this.actionOnFinishTask = p_actionOnFinishTask;
	}

	public override void OnThreadRun()
	{
		bool l_isSuccess = false;
		try
		{
			FilesUtils.CreateAllDirectoriesInPath(this.absFilePath);
			l_isSuccess = this.bytes != null && FilesUtils.WriteAllBytesToFile(this.bytes, this.absFilePath);
		}
		catch (Exception)
		{
			l_isSuccess = false;
		}
		SetTaskDone(l_isSuccess);
	}

	/// <summary>
	/// Call it only once IsDone is true.
	/// </summary>
	public override void OnTaskDone()
	{
		if (this.actionOnFinishTask != null)
		{
			this.actionOnFinishTask(IsSuccess());
		}
	}
}
