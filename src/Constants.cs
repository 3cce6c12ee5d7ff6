/*
 * Central string constants grouped into three nested static classes: dialog text, message keys and
 * storage keys. Callers refer to these fields instead of repeating literals, so the sender and
 * receiver of one key, or the writer and reader of one stored value, stay matched. Because they
 * are const, their values are compiled into each caller, so changing one requires recompiling
 * every assembly that uses it.
 */
namespace ZalroVel
{
    public static class Constants
    {
        /// <summary>
        /// Text for error dialogs: a title, a button label and a heading placed before the errors
        /// that blocked a save.
        /// </summary>
        public static class Messages
        {
            public const string ErrorTitle = "Error";
            public const string Ok = "Ok";
            /// <summary>
            /// Ends in a colon, so it reads as a lead-in to the error details.
            /// </summary>
            public const string CannotSave = "Cannot save because of errors:";
        }
        /// <summary>
        /// Message keys named by action and record kind, such as Adding, Editing, Viewing, Refresh,
        /// Cancel and Select; every value equals its member name, so the name seen in code is the
        /// key itself.
        /// </summary>
        public static class MessageSend
        {
            public const string AddDataTypeNextAction = "AddDataTypeNextAction";
            public const string AddDataTypeUsercode = "AddDataTypeUsercode";
            public const string AddingDataType = "AddingDataType";
            public const string AddingProject = "AddingProject";
            public const string AddingTaskItem = "AddingTaskItem";
            public const string AddingTaskResponse = "AddingTaskResponse";
            public const string AddingTaskTime = "AddingTaskTime";
            public const string AddingUsercode = "AddingUsercode";
            public const string AddProjectRole = "AddProjectRole";
            public const string AddProjectUsercode = "AddProjectUsercode";
            public const string AddTaskAssigned = "AddTaskAssigned";
            public const string AddUsercodeRole = "AddUsercodeRole";
            public const string CancelNewDataType = "CancelNewDataType";
            public const string CancelNewProject = "CancelNewProject";
            public const string CancelNewTaskItem = "CancelNewTaskItem";
            public const string CancelNewUsercode = "CancelNewUsercode";
            public const string ChangeSchool = "ChangeSchool";
            public const string CheckLogin = "CheckLogin";
            public const string EditingDataType = "EditingDataType";
            public const string EditingProject = "EditingProject";
            public const string EditingTaskItem = "EditingTaskItem";
            public const string EditingTaskTime = "EditingTaskTime";
            public const string EditingUsercode = "EditingUsercode";
            public const string LoginRequired = "LoginRequired";
            public const string RefreshDataType = "RefreshDataType";
            public const string RefreshProject = "RefreshProject";
            public const string RefreshTaskItem = "RefreshTaskItem";
            public const string RefreshUsercode = "RefreshUsercode";
            public const string SelectDataTypePicker = "SelectDataTypePicker";
            public const string SelectDataTypeSearch = "SelectDataTypeSearch";
            public const string SelectProjectPicker = "SelectProjectPicker";
            public const string SelectProjectSearch = "SelectProjectSearch";
            public const string SelectTaskItemSearch = "SelectTaskItemSearch";
            public const string SelectUsercodePicker = "SelectUsercodePicker";
            public const string SelectUsercodeSearch = "SelectUsercodeSearch";
            public const string ShowMapLocation = "ShowMapLocation";
            public const string SyncInfo = "SyncInfo";
            public const string UpdateDataTypeSearchItem = "UpdateDataTypeSearchItem";
            public const string UpdateProjectSearchItem = "UpdateProjectSearchItem";
            public const string UpdateTaskData = "UpdateTaskData";
            public const string UpdateTaskItemSearchItem = "UpdateTaskItemSearchItem";
            public const string UpdateUsercodeSearchItem = "UpdateUsercodeSearchItem";
            public const string ViewingDataType = "ViewingDataType";
            public const string ViewingProject = "ViewingProject";
            public const string ViewingTaskItem = "ViewingTaskItem";
            public const string ViewingUsercode = "ViewingUsercode"; 
        }
        /// <summary>
        /// Keys for persisted values: the current configuration, the current profile id and the
        /// schools; a reader must use the same key the writer used or it will not find the value.
        /// </summary>
        public static class Storage
        {
            public const string CurrentConfig = "CurrentConfig";
            public const string CurrentProfileId = "CurrentProfileId";
            public const string Schools = "Schools";
        }
    }
}
