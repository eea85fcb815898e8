// Replacement for the host library PWID (it can't be had): the classes the add-in and the host use.
using System.Collections.Generic;
using System.Drawing;
using PWID.Enumerations;

namespace PWID.Classes
{
    /// <summary>
    /// A communication protocol, known by its id.
    /// </summary>
    public class QuaneVelProtocol
    {
        #region ctor
        /// <summary>
        /// A protocol with the given id.
        /// </summary>
        public QuaneVelProtocol(string id)
        {
            Id = id;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Id of the protocol.
        /// </summary>
        public string Id { get; private set; }
        #endregion
    }

    /// <summary>
    /// An entry an add-in offers for a host menu: the host shows the caption and, when chosen,
    /// starts the add-in's window of the given type with the tag the entry carries.
    /// </summary>
    public class QuaneVelMenuItem
    {
        #region ctor
        /// <summary>
        /// A menu entry.
        /// </summary>
        public QuaneVelMenuItem(bool separator, string caption, bool isChecked, bool enabled, Image image,
                                IList<QuaneVelMenuItem> subItems, QuaneVelEnumUserinterfaceType windowType, string typInfo)
        {
            Caption = caption;
            WindowType = windowType;
            TypInfo = typInfo;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Text of the entry.
        /// </summary>
        public string Caption { get; private set; }

        /// <summary>
        /// Kind of window the entry opens.
        /// </summary>
        public QuaneVelEnumUserinterfaceType WindowType { get; private set; }

        /// <summary>
        /// Tag handed back to the add-in when the window is started.
        /// </summary>
        public string TypInfo { get; private set; }
        #endregion
    }

    /// <summary>
    /// What an add-in tells the host about one of its windows.
    /// </summary>
    public class QuaneVelUserInterfaceInformation
    {
    }
}
