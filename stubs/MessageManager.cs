// Stand-in for the outside message manager assembly (torneTec.FlexRayMM.MessageManager.Interfaces):
// only the delegate and the enum members that the generator calls.
namespace torneTec.FlexRayMM.MessageManager.Interfaces
{
    /// <summary>
    /// Hands a message of the generator to the host.
    /// </summary>
    public delegate void SendMessage(MessageIDList id, MessagePriority priority, object sender, params object[] parameters);

    /// <summary>
    /// Ids of the messages the generator sends.
    /// </summary>
    public enum MessageIDList
    {
        SingleArgumentFileCreationSuccessfull,
        Msg_1200_FileNotFound,
        Msg_1201_IncludePathFolderNotFound,
        HardwareError
    }

    /// <summary>
    /// Priorities of the messages the generator sends.
    /// </summary>
    public enum MessagePriority
    {
        Message_Normal,
        Warning,
        HighPriority
    }
}

// Namespaces the generator imports and uses nothing from; a namespace exists in an assembly only with a type in it.
namespace torneTec.FlexRayMM.MessageManager.Interfaces.BusSupervision { internal class NamespacePlaceholder { } }
namespace torneTec.FlexRayMM.MessageManager.Interfaces.Settings { internal class NamespacePlaceholder { } }
