namespace PWUpDownload.GUI
{
    /// <summary>
    /// Delegate for calling LockDuringExecution() on MainForm from another thread.
    /// </summary>
    /// <param name="onOff"></param>
    internal delegate void LockDuringExecutionDelegate(bool onOff);
}
