/// <summary>
/// Work split in two: ThreadRun runs on a worker thread, OnTaskDone on the caller's side. isDone is
/// volatile and set last, so a caller that sees it true also sees isSuccess.
/// </summary>
public abstract class AsyncTask
{
    private bool isStarted;
    private volatile bool isDone;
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
        isSuccess = p_isSuccess;
        isDone = true;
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
