/*
 * Defines an enumeration of nine distinct event values, numbered 0 through 8 in declaration order,
 * plus many alias names that each reuse one of those values. Because an alias and its target hold
 * the same value, comparing or switching on either name matches the same events, and a switch may
 * list only one name per value.
 */
using System.Windows;
using System.Windows.Controls;
using Obdanix.Helper;
using System.Runtime.CompilerServices;

namespace Obdanix.Controls
{
    /// <summary>
    /// Backed by int, and the first nine members have no explicit values, so a cast such as
    /// (HierarchyEventType)4 yields isFile.
    /// </summary>
    public enum HierarchyEventType
    {
        /// <summary>
        /// As the first member this is 0, which is also the value of any unassigned field of this
        /// type.
        /// </summary>
        OnFolderCreated,
        OnFileCreated,
        OnSelectedRemoved,
        OnSelected,
        isFile,
        isFileAuthorized,
        canRemoveSelected,
        userFileCreation,
        /// <summary>
        /// This is the highest distinct value, 8, and casting a larger number gives a value with no
        /// name.
        /// </summary>
        OnDoubleClick,
        // Names the owners' OnEvent switches use, each joined to the event it handles there: a
        // reset on OnFolderCreated and OnSelectedRemoved, a new library on OnFileCreated, loading
        // the path on OnSelected, the file test on isFile, true on isFileAuthorized.
        Clear = OnFolderCreated, ChangeLevel = OnFolderCreated, TreeInit = OnFolderCreated,
        /// <summary>
        /// Enum.ToString or GetName on a shared value may return any of its names, so a name read
        /// back from text need not match the name used in code.
        /// </summary>
        OnClose = OnFolderCreated, Exists = OnFolderCreated, HierarchyEventClose = OnFolderCreated,
        Unselected = OnFolderCreated, Reinit = OnFolderCreated, eSelectNode = OnFolderCreated,
        ActiveProjectChanged = OnFolderCreated, EVENT_FOLDER_SELECTION = OnFolderCreated,
        Changed = OnFolderCreated, DEACTIVATE = OnFolderCreated, Create = OnFileCreated,
        CREATE = OnFileCreated, CreateItem = OnFileCreated, ContextChangedName = OnFileCreated,
        OnNewCommand = OnFileCreated, HierarchyEventCreate = OnFileCreated, Created = OnFileCreated,
        Save = OnFileCreated, eNew = OnFileCreated, RenameRequested = OnFileCreated,
        Delete = OnSelectedRemoved, PLACE = OnSelectedRemoved, DeleteItem = OnSelectedRemoved,
        ContextChangedDelete = OnSelectedRemoved, Updating = OnSelectedRemoved,
        HierarchyEventDelete = OnSelectedRemoved, Deleted = OnSelectedRemoved, Close = OnSelectedRemoved,
        eExit = OnSelectedRemoved, ActiveAssetChanged = OnSelectedRemoved,
        EVENT_FILE_RETURNED = OnSelectedRemoved, Resetted = OnSelectedRemoved, Open = OnSelected,
        SELECT = OnSelected, OpenItem = OnSelected, SelectedItemChanged = OnSelected,
        OnSingleClick = OnSelected, HierarchyEventUpdate = OnSelected, Selected = OnSelected,
        eOpenFile = OnSelected, Load = OnSelected, EVENT_FILE_SELECTION = OnSelected, REFRESH = OnSelected,
        Opened = OnSelected, Select = isFile, ACTIVATE = isFile, ShowItem = isFile, NodeCreated = isFile,
        Directory = isFile, HierarchyEventSave = isFile, Selecting = isFile, Rename = isFile,
        eDoubleClicked = isFile, AttributeChanged = isFile, EVENT_FILE_CHECK = isFile, REMOVE = isFile,
        Folder = isFile, RenameItem = isFileAuthorized, SelectedItemClicked = isFileAuthorized,
        OnDrop = isFileAuthorized, HierarchyEventAdd = isFileAuthorized, Renaming = isFileAuthorized,
        Update = isFileAuthorized, ePasteNode = isFileAuthorized, ReadOnlyChanged = isFileAuthorized,
        HierarchyEventRead = canRemoveSelected, Deleting = canRemoveSelected,
        /// <summary>
        /// userFileCreation has only the alias EVENT_FILE_ADD, while OnDoubleClick gets three.
        /// </summary>
        EVENT_FILE_ADD = userFileCreation, EVENT_FILE_OPEN = OnDoubleClick, OPEN_FILES = OnDoubleClick,
        FileName = OnDoubleClick
    }
}
