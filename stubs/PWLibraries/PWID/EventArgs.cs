// Replacement for the host library PWID (it can't be had): the event arguments the add-in uses.
using PWID.Interfaces;

namespace PWID.EventArgs
{
    /// <summary>
    /// Base of the host's event arguments.
    /// </summary>
    public class QuaneVelEventBaseArgs : System.EventArgs
    {
    }

    /// <summary>
    /// Tells that an add-in's menu changed.
    /// </summary>
    public class QuaneVelEventMenuChangedArgs : QuaneVelEventBaseArgs
    {
    }

    /// <summary>
    /// Tells of a window the host shows.
    /// </summary>
    public class QuaneVelEventWindowArgs : QuaneVelEventBaseArgs
    {
    }

    /// <summary>
    /// Raised before the host shows a message box; a handler may cancel the box.
    /// </summary>
    public class QuaneVelEventShowMessageBoxValidArgs : QuaneVelEventBaseArgs
    {
        #region ctor
        /// <summary>
        /// Arguments for a message box about the given source.
        /// </summary>
        public QuaneVelEventShowMessageBoxValidArgs(IQuaneVelDescriptor source)
        {
            Source = source;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The object the message box is about.
        /// </summary>
        public IQuaneVelDescriptor Source { get; private set; }

        /// <summary>
        /// Set to true to keep the message box from being shown.
        /// </summary>
        public bool Cancel { get; set; }
        #endregion
    }
}
