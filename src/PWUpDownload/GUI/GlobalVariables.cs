namespace PWUpDownload.GUI
{
    /// <summary>
    /// Method of delegate. "General wrapper method to LockDuringExecution() on UpDownForm."
    /// </summary>
    /// <param name="onOff"></param>
    internal delegate void LockDuringExecutionDelegate(bool onOff);
}
