/*
 * Appends an array of lines to a file on a worker thread. OnThreadRun creates the folders in the
 * path, appends the lines and records the result through SetTaskDone. OnTaskDone later passes that
 * result to the optional callback.
 */
using System;
using System.Threading;       // Thread
using System.IO;              // Directory

public class AsyncTaskAppendLinesToFile : AsyncTask
{
    private string[] lines;
    private string absFilePath;

    private System.Action<bool> actionOnFinishTask;

    public AsyncTaskAppendLinesToFile(string[] p_lines, string p_absFilePath, System.Action<bool> p_actionOnFinishTask)
    {
        this.lines = p_lines;
        this.absFilePath = p_absFilePath;
        this.actionOnFinishTask = p_actionOnFinishTask;
    }

    public override void OnThreadRun()
    {
        FilesUtils.CreateAllDirectoriesInPath(this.absFilePath);
        bool isSuccess = FilesUtils.AppendAllTextToFile(lines, this.absFilePath);

        SetTaskDone(isSuccess);
    }

    /// <summary>
    /// Reads IsSuccess, so it should run after OnThreadRun has called SetTaskDone. When the
    /// callback is null it does nothing.
    /// </summary>
    public override void OnTaskDone()
    {
        // task is now terminated and we should return to the original execution flow
        if (this.actionOnFinishTask != null)
            this.actionOnFinishTask(IsSuccess());
    }
}
