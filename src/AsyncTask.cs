/// <summary>
/// Work split in two: ThreadRun runs on a worker thread, OnTaskDone on the caller's side. The flags
/// are plain fields with no locking.
/// </summary>
public abstract class AsyncTask
{
    private bool isStarted;
    private bool isDone;
    private bool isSuccess;

    /*
     * This function is called from a different thread!
     */
    public abstract void OnThreadRun();

    public abstract void OnTaskDone();

    public AsyncTask()
    {
        isStarted = false;
        isDone = false;
        isSuccess = false;
    }

    public bool IsStarted()
    {
        return isStarted;
    }

    public bool IsDone()
    {
        return isDone;
    }

    public bool IsSuccess()
    {
        return isSuccess;
    }

    protected void SetTaskDone(bool p_isSuccess)
    {
        isDone = true;
        isSuccess = p_isSuccess;
    }

    /// <summary>
    /// isStarted is set before the work runs, so it reads true even while the task is still
    /// running.
    /// </summary>
    public void ThreadRun()
    {
        isStarted = true;
        OnThreadRun();
    }
}
