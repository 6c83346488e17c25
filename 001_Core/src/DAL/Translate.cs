namespace Translate.DAL
{
    /// <summary>
    /// Names of the helpdesk reply attributes, the paths that parse errors name, and the parse
    /// error messages.
    /// </summary>
    public static class Translate
    {
        /// <summary>
        /// These values must match the attribute names in the helpdesk replies; changing one makes
        /// the parser miss that attribute.
        /// </summary>
        public const string ParameterAuthorized = "Authorized";
        public const string ParameterCreationDate = "CreationDate";
        public const string ParameterCreationTimestamp = "CreationTimestamp";
        public const string ParameterDialogId = "DialogId";
        public const string ParameterDisplayName = "DisplayName";
        public const string ParameterErrorInfo = "ErrorInfo";
        public const string ParameterExists = "Exists";
        public const string ParameterGroup = "Group";
        public const string ParameterGroups = "Groups";
        public const string ParameterHelpdeskMessageId = "HelpdeskMessageId";
        public const string ParameterId = "Id";
        public const string ParameterInfo = "Info";
        public const string ParameterItems = "Items";
        public const string ParameterMessage = "Message";
        public const string ParameterName = "Name";
        public const string ParameterNeedReport = "NeedReport";
        public const string ParameterOk = "Ok";
        public const string ParameterOrder = "Order";
        public const string ParameterStatus = "Status";
        public const string ParameterUserId = "UserId";
        public const string ParameterUsername = "Username";
        public const string Url = "/helpdesk";
        /// <summary>
        /// A format string: string.Format(UrlItem, 42) gives "/helpdesk/Items/42".
        /// </summary>
        public const string UrlItem = "/helpdesk/Items/{0}";
        public const string ErrorParsingResponse = "Error parsing the response item ";
        /// <summary>
        /// Takes two format arguments: the item, then what was found. With fewer, string.Format
        /// throws FormatException.
        /// </summary>
        public const string MessageItemMustBeOfKindDictionaryFoundInstead = "Message item {0} must be an object, found {1}";
    }
}
