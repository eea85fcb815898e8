namespace PWUpDownload.BusinessObjects
{
    /// <summary>
    /// state enum to assign to node's state
    /// </summary>
    public enum NodeState { ACTIVE = 1, INACTIVE, ERROR, SUCCESS, ABORTED, NOT_SUPPORTED, ABORT_STARTED };

	/// <summary>
	/// Values start at 1; any value but CONTINUE makes errors stop the run.
	/// </summary>
	public enum ErrorBehaviourEnum { CONTINUE = 1, ABORT };
}
