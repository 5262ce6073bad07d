/*
 * Gathers the app's shared string constants in one class, with nested classes grouping preference
 * keys, extra keys, connection-log mode labels and an HTTP header name. Being const, each value is
 * compiled into the code that uses it, so changing one means rebuilding its users.
 */
namespace NavigationStarter.Config
{
    public class Consts
    {
            public const string SPECIAL_TOKEN = "YOUR_SPECIAL_TOKEN"; 

            /// <summary>
            /// Key values here equal their constant names; the ambulance number key differs from
            /// the Extras.AMBULANCE_NUM value, so the two never collide.
            /// </summary>
            public const string PREF_UID = "PREF_UID";
            public const string PREF_AMBULANCE_NUM = "PREF_AMBULANCE_NUM";
            public const string NAVIGATION_PROVIDER = "waze";
            public const string CONTENT_RESOLVER_BLUETOOTH_NAME = "bluetooth_name";

            public class Pref
            {
                public const string PLAY_SOUNDS = "PLAY_SOUNDS";
                public const string TOKEN = "TOKEN";
                public const string USERNAME = "USERNAME";
                public const string PASSWORD = "PASSWORD";
                public const string IS_TEST_MODE = "IS_TEST_MODE";
                public const string CONNECTION_LOG = "CONNECTION_LOG";
                public const string ALLOW_REMOTE_LOGS = "ALLOW_REMOTE_LOGS";
                public const string POLLING_INTERVAL = "POLLING_INTERVAL";
                public const string CONNECTION_INTERVAL = "CONNECTION_INTERVAL";
                public const string REMOTE_LOG_INTERVAL = "REMOTE_LOG_INTERVAL";
                public const string WEB_REQUEST_TIMEOUT = "WEB_REQUEST_TIMEOUT";
                public const string NAV_BY_ADDRESS = "NAV_BY_ADDRESS";
            }

            public class Extras
            {
                public const string AMBULANCE_NUM = "EXTRAS_AMBULANCE_NUM";
                public const string EVENT_ID = "EVENT_ID";
                public const string PATIENT_NAME = "PATIENT_NAME";
                public const string CLIENT_ID = "CLIENT_ID";
                public const string ADDRESS = "ADDRESS";
                /// <summary>
                /// The value is STATUS, not EVENT_STATUS, so readers must go through the constant
                /// rather than its name.
                /// </summary>
                public const string EVENT_STATUS = "STATUS";
                public const string DATE_TIME = "DATE_TIME";                
            }

            public class ConnectionLogModes
            {
                /// <summary>
                /// Unlike the other groups, these values are Hebrew display text rather than key
                /// names.
                /// </summary>
                public const string ALL = "הכל";
                public const string NONE = "ללא";
                public const string SUCCESS_ONLY = "הצלחה בלבד";
                public const string FAILURE_ONLY = "כשלון בלבד";
                public const string STATUS_CHANGED = "שינוי סטטוס בלבד";
            }

            public class HTTPHeaders
            {
                /// <summary>
                /// HTTP header names are case-insensitive, so this lowercase form matches
                /// Authorization.
                /// </summary>
                public const string AUTH = "authorization";
            }
    }
}
