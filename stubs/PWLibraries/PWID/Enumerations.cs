// Replacement for the host library PWID (it can't be had): the enumerations the add-in uses.
namespace PWID.Enumerations
{
    /// <summary>
    /// Kind of object a descriptor describes.
    /// </summary>
    public enum QuaneVelEnumObjectTyp { Addin }

    /// <summary>
    /// Kind of add-in.
    /// </summary>
    public enum QuaneVelEnumAddinTyp { Normal }

    /// <summary>
    /// Menu the host asks an add-in to fill.
    /// </summary>
    public enum QuaneVelEnumMenuTyp { Catalog }

    /// <summary>
    /// Kind of a node in the host's project.
    /// </summary>
    public enum QuaneVelEnumProjectNodeTyp { DeviceConfigurationNode, FolderNode, SubCatalogue, TemplateDTM }

    /// <summary>
    /// Online state of a project node.
    /// </summary>
    public enum QuaneVelEnumNodeOnlineState { offline, online, parent_online, reason_cant_connect_fail_internal }

    /// <summary>
    /// Use case a device may support.
    /// </summary>
    public enum QuaneVelEnumDeviceUseCase { DTM_Online, Download, UPLOAD }

    /// <summary>
    /// Kind of window an add-in opens.
    /// </summary>
    public enum QuaneVelEnumUserinterfaceType { ModalWindow, Popup }
}
