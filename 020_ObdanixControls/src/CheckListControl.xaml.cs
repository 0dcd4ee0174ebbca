using System.Windows;
using System.Windows.Controls;
using Obdanix.Helper;
using System.Runtime.CompilerServices;

namespace Obdanix.Controls
{
    /// <summary>
    /// Values follow declaration order from zero, so inserting or reordering members changes every
    /// stored or compared numeric value.
    /// </summary>
    public enum HierarchyEventType
    {
        OnFolderCreated,
        OnFileCreated,
        OnSelectedRemoved,
        OnSelected,
        isFile,
        isFileAuthorized,
        canRemoveSelected,
        userFileCreation,
        OnDoubleClick
    }
}
